/*
 * Calls model.StopAnimating shortly after each enable, through an Invoke that disabling cancels.
 */
using UnityEngine;

public class StopAnimating : MonoBehaviour
{
    public ModelRenderer model;

    void OnEnable()
    {
        Invoke("Stop", 0);
    }

    void OnDisable()
    {
        CancelInvoke();
    }

    void Stop()
    {
        model.StopAnimating();
    }
}
