/*
 * On each enable, a single roll decides whether this object and every linked object are active
 * together. OnDespawn reactivates this object.
 */
using UnityEngine;

public class RandomObject : MonoBehaviour
{
    public GameObject[] linkedObjects;
    public float chance = 0.5f;

    void OnEnable()
    {
        bool state = (Random.value <= chance);

        gameObject.SetActive(state);
        foreach (var go in linkedObjects)
            go.SetActive(state);
    }

    void OnDespawn()
    {
        gameObject.SetActive(true);
    }
}
