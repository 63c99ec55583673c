/*
 * Maps model events onto the animator's freeze bool: the freeze and shop events both set it, the
 * thaw event clears it, and the attached event is accepted but does nothing.
 */
using UnityEngine;

public class SkiAnimation : MonoBehaviour
{
    private ModelMesh m_modelMesh;

    public string freezeModelEvent = "freeze";
    public string thawModelEvent = "thaw";
    public string attachedModelEvent = "attached";
    public string shopEvent = "shop";


    void OnModelEvent(ModelMesh.ModelEvent ev)
    {
        if (ev.name == attachedModelEvent)
        {
        }
        else if (ev.name == freezeModelEvent)
        {
            // Stop the skis from swaying when frozen.
            m_modelMesh.SetBool(freezeModelEvent, true);
        }
        else if (ev.name == shopEvent)
        {
            // Stop the skis from swaying in the shop.
            m_modelMesh.SetBool(freezeModelEvent, true);
        }
        else if (ev.name == thawModelEvent)
        {
            // Thaw clears the bool whichever event set it, so it also releases the shop freeze.
            m_modelMesh.SetBool(freezeModelEvent, false);
        }
    }

    void Awake()
    {
        m_modelMesh = GetComponent<ModelMesh>();
    }
}
