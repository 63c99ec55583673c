/*
 * Shows one named variant of a model's makeup. It switches each variant's objects on or off and
 * copies the chosen variant's materials onto the shared renderers. Static events announce enabling
 * and disabling.
 */
using UnityEngine;

public class ModelMakeup : MonoBehaviour
{
    [System.Serializable]
    public class Variant
    {
        public string name;

        public GameObject[] objects;

        public Material[] materials;
    };

    public string category;

    public Variant[] variants;

    public Renderer[] renderers;
    
    public string CurrentVariantName
    {
        get; private set;
    }

    public static System.Action<ModelMakeup> Enabled;
    public static System.Action<ModelMakeup> Disabled;

    /// <summary>
    /// Objects of every variant with a matching name are activated and all others deactivated. If
    /// the name is unknown, everything is hidden but the materials stay as they were. With
    /// duplicate names, the last match sets the materials.
    /// </summary>
    public void SetVariant(string variantName)
    {
        for (int i = 0; i < variants.Length; i++)
        {
            var variant = variants[i];

            bool enable = (variant.name == variantName);

            foreach (var obj in variant.objects)
            {
                obj.SetActive(enable);
            }

            if (enable)
            {
                for (int j = 0; j < renderers.Length; j++)
                {
                    // variant.materials must be at least as long as renderers; renderer j takes
                    // material j.
                    renderers[j].material = variant.materials[j];
                }
            }
        }

        CurrentVariantName = variantName;
    }

    void OnEnable()
    {
        // Each enable resets to the first variant, so variants must not be empty.
        SetVariant(variants[0].name);

        if (Enabled != null)
        {
            Enabled(this);
        }
    }

    void OnDisable()
    {
        if (Disabled != null)
        {
            Disabled(this);
        }
    }
}
