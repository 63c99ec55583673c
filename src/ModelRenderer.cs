/*
 * Keeps a live instance of model.mesh as a child and forwards animation, look, decoration and node
 * calls to it. While no instance exists, it returns false, 0 or its own transform. Update calls
 * RefreshMeshInstance every frame, including in edit mode. That call rebuilds the instance when
 * the model or its mesh changes, detected by instance ID, and wraps a rebuild in PreMeshChange and
 * PostMeshChange. Each creation is followed by animation setup and the initial events.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ModelRenderer : MonoBehaviour
{
    /// <summary>
    /// Raised only around a replacement, not around the first creation.
    /// </summary>
    public System.Action PreMeshChange;
    public System.Action PostMeshChange;
    public static System.Action<ModelRenderer> ModelRendererEnabled;
    public static System.Action<ModelRenderer> ModelRendererDisabled;

    public float scale = 1;
    public Model model;
    public ModelRenderer[] otherEventHandlers;
    public string initialAnimation;
    public ModelMesh.InitialBoolean[] initialBooleans;
    public ModelMesh.InitialInteger[] initialIntegers;
    public ModelMesh.ModelEvent[] initialEvents;
	public ModelDecorationCategoryMask disabledDecorations;
    public bool hackPreventAnimations = false;
    public bool hackResetScaleAtRuntime = false;
    
    ModelMesh m_meshInstance;
    /// <summary>
    /// Instance ID of the prefab the current instance came from; reset to 0 on destruction.
    /// </summary>
    int m_meshPrefabId;

    public ModelMesh Mesh
    {
        get { return m_meshInstance; }
    }

    public Bounds Bounds
    {
        get
        {
            return (m_meshInstance) ? m_meshInstance.Bounds : new Bounds(transform.position, Vector3.zero);
        }
    }

    public void StopAnimating()
    {
        if (m_meshInstance)
        {
            m_meshInstance.StopAnimating();
        }
    }

    public void ResumeAnimating()
    {
        if (m_meshInstance)
        {
            m_meshInstance.ResumeAnimating();
        }
    }

    public void SetLookAtEnabled(bool value)
    {
        if (m_meshInstance)
        {
            m_meshInstance.SetLookAtEnabled(value);
        }
    }

    public void SetBool(string parameter, bool value)
    {
        if (m_meshInstance)
        {
            m_meshInstance.SetBool(parameter, value);
        }
    }

    public bool GetBool(string parameter)
    {
        return m_meshInstance ? m_meshInstance.GetBool(parameter) : false;
    }

    public void SetInteger(string parameter, int value)
    {
        if (m_meshInstance)
        {
            m_meshInstance.SetInteger(parameter, value);
        }
    }

    public int GetInteger(string parameter)
    {
        return m_meshInstance ? m_meshInstance.GetInteger(parameter) : 0;
    }

    public bool HasFloat(string parameter)
    {
        return m_meshInstance ? m_meshInstance.HasFloat(parameter) : false;
    }

    public float GetFloat(string parameter)
    {
        return m_meshInstance ? m_meshInstance.GetFloat(parameter) : 0;
    }

    public void SetFloat(string parameter, float value)
    {
        if (m_meshInstance)
        {
            m_meshInstance.SetFloat(parameter, value);
        }
    }

    public void SetTrigger(string parameter)
    {
        if (m_meshInstance)
        {
            m_meshInstance.SetTrigger(parameter);
        }
    }
    
    /// <summary>
    /// Each event goes by SendMessage to the instance's GameObject, and then the whole array is
    /// forwarded to every other handler. An empty array returns before anything is sent. The
    /// otherEventHandlers chain must not lead back to this renderer, or forwarding recurses without
    /// end.
    /// </summary>
    public void SendEvents(params ModelMesh.ModelEvent[] modelEvents)
    {
        if( modelEvents.Length <= 0 )
        {
            return;
        }

        if (m_meshInstance)
        {
            for (int i = 0; i < modelEvents.Length; i++)
            {
                m_meshInstance.gameObject.SendMessage("OnModelEvent", modelEvents[i], SendMessageOptions.DontRequireReceiver);
            }
        }

        if (otherEventHandlers.Length > 0)
        {
            for (int i = 0, count = otherEventHandlers.Length; i < count; i++)
            {
                otherEventHandlers[i].SendEvents(modelEvents);
            }
        }
    }

    public void SendVOEvent2D(VOEvent voEvent, bool ignoreChance = true)
    {
        // Reads the VOSource from model.mesh, the assigned asset, rather than from m_meshInstance.
        if (model.mesh)
        {
            VOSource source = model.mesh.VO;
            if (source)
            {
                source.HandleVOEvent2D(voEvent, ignoreChance);
            }
        }   
    }

	public void SetDecorationsEnabled( bool enabled, ModelDecorationCategoryMask mask )
	{
		if (m_meshInstance)
		{
			m_meshInstance.SetDecorationsEnabled(enabled, mask);
		}
	}

    public Transform FindNode(string nodeName, bool allowNullReturn = false)
    {
        if (m_meshInstance)
        {
            return m_meshInstance.FindNode(nodeName, allowNullReturn);
        }

        return allowNullReturn ? null : transform;
    }

    public void RefreshMeshInstance()
    {
        if (m_meshInstance)
        {
            // Rebuilds when the model is gone, its mesh is cleared, or a different mesh is
            // assigned.
            if (!model || !model.mesh || model.mesh.GetInstanceID() != m_meshPrefabId)
            {
                if (PreMeshChange != null) { PreMeshChange(); }
                DestroyMeshes();
                CreateMeshInstance();
                InitialiseAnimations();
                SendInitialEvents();
                if (PostMeshChange != null) { PostMeshChange(); }
            }
        }
        else if (model && model.mesh)
        {
            CreateMeshInstance();
            InitialiseAnimations();
            SendInitialEvents();
        }
    }

    public void CreateMeshInstance()
    {
        InstantiateMeshes(transform);
    }

    void InstantiateMeshes(Transform parent)
    {
        if (!model || !model.mesh)
        {
            return;
        }

        m_meshInstance = model.mesh.Instantiate(parent, Vector3.zero, Vector3.zero, scale);
        m_meshPrefabId = model.mesh.GetInstanceID();

		// apply disabled decorations
		if( (ModelDecorationCategoryMask)0 != disabledDecorations )
		{
			m_meshInstance.SetDecorationsEnabled( false, disabledDecorations );
		}

        if (hackResetScaleAtRuntime)
        {
            // Replaces the scale just applied by Instantiate with one.
            m_meshInstance.transform.localScale = Vector3.one;
        }
    }

    void SendInitialEvents()
    {
        SendEvents(initialEvents);
    }

    void InitialiseAnimations()
    {
        if (m_meshInstance)
        {
            m_meshInstance.InitialiseAnimation(initialAnimation, initialBooleans, initialIntegers);
        }
    }
    
    void DestroyMeshes()
    {
        if (m_meshInstance)
        {
            // Destroy is deferred and not allowed in edit mode, so DestroyImmediate is used there.
            if (Application.isPlaying) { Object.Destroy(m_meshInstance.gameObject); }
            else { Object.DestroyImmediate(m_meshInstance.gameObject); }
            m_meshPrefabId = 0;
        }
    }

    void Awake()
    {
        // Creates the instance early; OnEnable then finds it current and only runs animation setup
        // and the initial events.
        if (!m_meshInstance)
        {
            CreateMeshInstance();
        }
    }

    void OnEnable()
    {
        RefreshMeshInstance();
        InitialiseAnimations();
        SendInitialEvents();
    }

    void Update()
    {
        RefreshMeshInstance();
    }
}
