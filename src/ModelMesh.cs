/*
 * Wraps one instantiated model. It exposes named attachment nodes, spawns variant pieces onto
 * them, forwards parameter access to a legacy Animation or an Animator, toggles decorations by
 * category and caches renderer bounds. Instantiate clones this object under a parent and records
 * the scale, so later SetVariant calls spawn pieces at the same scale. Awake caches the
 * decorations, the animator's event handler and the look node. It also links the handler's
 * look-changed event to the look node, so looking needs that event and the SetLookAtEnabled value
 * to both allow it.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ModelMesh : MonoBehaviour
{
    [System.Serializable]
    public class InitialBoolean
    {
        public string name;
        public bool value;
    };

    [System.Serializable]
    public class InitialInteger
    {
        public string name;
        public int value;
    };

    [System.Serializable]
    public class ModelEvent
    {
        public string name;
    };

    [System.Serializable]
    public class FloatParam
    {
        public string name;
        public float defaultValue;
    };

    /// <summary>
    /// A mesh to spawn on the named node, with offsets passed to Instantiate.
    /// </summary>
    [System.Serializable]
    public class VariantPiece
    {
        public ModelMesh mesh;
        public string node;
        public Vector3 localPosition;
        public Vector3 localRotation;
    };

    [System.Serializable]
    public class Variant
    {
        public string name;
        public VariantPiece[] pieces;
    };

    [System.Serializable]
    public class Node
    {
        public string name;
        public Transform transform;
    };

    [System.Serializable]
    public class Preview
    {
        public string variant;
        public string animation;
        public InitialBoolean[] booleans;
        public InitialInteger[] integers;
    }
    
    public string category;
    public string iconName;
    public bool combineSkinnedMeshes = true;
    public Animation anim;
    public Animator animator;
    public List<FloatParam> floatParams;
    public Node[] nodes;
    public Variant[] variants;
    public Preview preview;

    public AnimatorEventHandler AnimEventHandler
    {
        get { return m_animatorEventHandler; }
    }

    public VOSource VO
    {
        get
        {
            // Fetched on first read; Unity's null check also fetches it again if the cached
            // component was destroyed.
            if (!m_voSource)
            {
                m_voSource = GetComponent<VOSource>();
            }
            return m_voSource;
        }
    }

    public Bounds Bounds
    {
        // Computed once and cached. It starts as a zero-size box at the pivot, so the pivot is
        // always inside, even with no renderers.
        get
        {
            if (!m_boundsValid)
            {
                m_bounds.center = transform.position;
                m_bounds.extents = Vector3.zero;

                Renderer[] renderers = GetComponentsInChildren<Renderer>();
                foreach (Renderer renderer in renderers)
                {
                    m_bounds.Encapsulate(renderer.bounds);
                }

                m_boundsValid = true;
            }
            return m_bounds;
        }
    }

    /// <summary>
    /// An empty name returns the root transform. Otherwise the first node with a matching name
    /// wins. An unknown name returns the root, or null when allowNullReturn is set.
    /// </summary>
    public Transform FindNode(string nodeName, bool allowNullReturn = false)
    {
        if (nodeName == string.Empty)
        {
            return transform;
        }

        foreach (var node in nodes)
        {
            if (node.name == nodeName)
            {
                return node.transform;
            }
        }

        return allowNullReturn ? null : transform;
    }
    
    public void StopAnimating()
    {
        // A legacy Animation takes priority; the Animator is used only when there is none.
        if (anim)
        {
            anim.Stop();
        }
        else if (animator)
        {
            animator.enabled = false;
        }
    }

    public void ResumeAnimating()
    {
        if (anim)
        {
            anim.Play();
        }
        else if (animator)
        {
            animator.enabled = true;
        }
    }

    public void SetLookAtEnabled(bool value)
    {
        m_lookAtEnabled = value;
        if (m_lookNode)
        {
            m_lookNode.IsLookAtEnabled = value;
        }
    }

    /// <summary>
    /// Each Animator accessor does nothing, or returns false or 0, when no Animator is assigned.
    /// </summary>
    public void SetBool(string parameter, bool value)
    {
        if (animator)
        {
            animator.SetBool(parameter, value);
        }
    }

    public bool GetBool(string parameter)
    {
        return animator ? animator.GetBool(parameter) : false;
    }

    public void SetInteger(string parameter, int value)
    {
        if (animator)
        {
            animator.SetInteger(parameter, value);
        }
    }

    public int GetInteger(string parameter)
    {
        return animator ? animator.GetInteger(parameter) : 0;
    }

    /// <summary>
    /// Checks the serialized floatParams list, not the Animator.
    /// </summary>
    public bool HasFloat( string parameter)
    {
        return floatParams.Find((p) => p.name == parameter) != null;
    }

    public float GetFloat(string parameter)
    {
        return animator ? animator.GetFloat(parameter) : 0;
    }

    public void SetFloat(string parameter, float value)
    {
        if (animator)
        {
            animator.SetFloat(parameter, value);
        }
    }

    public void SetTrigger(string parameter)
    {
        if (animator)
        {
            animator.SetTrigger(parameter);
        }
    }

	public void SetDecorationsEnabled(bool enabled, ModelDecorationCategoryMask decorationCategoryMask)
	{
		foreach (ModelDecoration decoration in m_decorations)
		{
			// Category n is bit 1 << n of the mask; category 3 matches only when the mask has the
			// bit of value 8. The shift binds tighter than &.
			if ((1 << (int)decoration.Category & (int)decorationCategoryMask) != 0)
			{
				decoration.enabled = enabled;
			}
		}
	}
    
    /// <summary>
    /// Clones this object and places the clone under parent, which must not be null because its
    /// layer is read. Offsets stack on the source's own local values: position adds, the extra
    /// rotation is applied after the source rotation about the parent's axes, and scale multiplies.
    /// </summary>
    public ModelMesh Instantiate(Transform parent, Vector3 localPosition, Vector3 localRotation, float scale)
    {
        var instance = Object.Instantiate(this) as ModelMesh;
        // Copying the name drops the "(Clone)" suffix that Unity adds.
        instance.name = name;
        instance.transform.parent = parent;
        instance.transform.localPosition = transform.localPosition + localPosition;
        instance.transform.localRotation = Quaternion.Euler(localRotation) * transform.localRotation;
        instance.transform.localScale = transform.localScale * scale;

        TransformUtils.SetLayerRecursively(instance.transform, parent.gameObject.layer);

        // Stored so that SetVariant on the clone gives its pieces the same scale.
        instance.m_scale = scale;

        return instance;
    }
    
    /// <summary>
    /// Only the first variant with the given name is used, and an unknown name does nothing. Each
    /// piece goes under its named node, or under the root if the node is missing.
    /// </summary>
    public void SetVariant(string variantName)
    {
        foreach (Variant variant in variants)
        {
            if (variant.name == variantName)
            {
                m_variantMeshes = new ModelMesh[variant.pieces.Length];

                for (int i = 0; i < variant.pieces.Length; i++)
                {
                    Transform parent = FindNode(variant.pieces[i].node);
                    m_variantMeshes[i] = variant.pieces[i].mesh.Instantiate(parent, variant.pieces[i].localPosition, variant.pieces[i].localRotation, m_scale);
                }

                break;
            }
        }
    }

    public void InitialiseAnimation(string initialAnimation, InitialBoolean[] initialBooleans, InitialInteger[] initialIntegers)
    {
        // A legacy clip with that name wins, and the boolean and integer defaults are skipped.
        // Otherwise the Animator receives the booleans first, then the integers.
        if (anim && anim.GetClip(initialAnimation) != null)
        {
            anim.Play(initialAnimation);
        }
        else if (animator)
        {
            if (initialBooleans != null)
            {
                foreach (var boolean in initialBooleans)
                {
                    SetBool(boolean.name, boolean.value);
                }
            }

            if (initialIntegers != null)
            {
                foreach (var integer in initialIntegers)
                {
                    SetInteger(integer.name, integer.value);
                }
            }
        }

        if (animator)
        {
            animator.logWarnings = false;
        }
    }
    
    /// <summary>
    /// This event can only narrow what the last SetLookAtEnabled value allows, while
    /// SetLookAtEnabled itself writes its value directly.
    /// </summary>
    void OnModelLookChanged(bool lookAtEnabled)
    {
        m_lookNode.IsLookAtEnabled = m_lookAtEnabled && lookAtEnabled;
    }

    private void Awake()
    {
        m_decorations = GetComponents<ModelDecoration>();
        m_animatorEventHandler = animator ? animator.GetComponent<AnimatorEventHandler>() : null;
        m_lookNode = GetComponent<ModelLookNode>();

        // Subscribed only when both exist, because the handler dereferences m_lookNode.
        if (m_animatorEventHandler && m_lookNode)
        {
            m_animatorEventHandler.ModelLookChanged += OnModelLookChanged;
        }
    }

    float m_scale = 1.0f;
    private bool m_lookAtEnabled = true;
    bool m_visible = false;
    ModelMesh[] m_variantMeshes = null;
    Bounds m_bounds;
    bool m_boundsValid = false;
	ModelDecoration[] m_decorations;
    AnimatorEventHandler m_animatorEventHandler;
    VOSource m_voSource;
    ModelLookNode m_lookNode;
}
