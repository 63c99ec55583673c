/*
 * Keeps this object parented to a named node of a ModelRenderer, in edit mode as well as play
 * mode. It detaches just before the model's mesh changes and reattaches afterwards. Update keeps
 * retrying the attach until the node is found, and when asked, it flags the first ScarfAnimation
 * under it each frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ModelExternalNode : MonoBehaviour
{
	public ModelRenderer model;
	public string nodeName;
	public bool overrideScale = false;
	public bool rotationNeedFix = false;

	public bool warnIfNotFound = true;

	private bool m_isAttached = false;
	public bool IsAttached { get { return m_isAttached; } }

	private void OnPreMeshChange()
	{
		// Unparents so this object is no longer a child of a node of the mesh that is about to
		// change.
		transform.parent = null;
	}

	private void OnPostMeshChange()
	{
		AttachToModel();
	}

	private void AttachToModel()
	{
		m_isAttached = false;

		// On success, the local position and rotation are reset, and the scale too unless
		// overrideScale is set. If the node is not found, m_isAttached stays false and Update
		// tries again.
		Transform node = model.FindNode(nodeName, true);
		if(node)
		{
			transform.parent = node;
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			if(!overrideScale)
			{
                transform.localScale = Vector3.one;
			}

			m_isAttached = true;
		}
	}

	private void Awake()
	{
		// The model must already be assigned here, since the handlers are added without a null
		// check. OnDestroy removes them only if the model still exists.
		model.PreMeshChange += OnPreMeshChange;
		model.PostMeshChange += OnPostMeshChange;

		m_isAttached = false;
		AttachToModel();
	}

	private void OnDestroy()
	{
		if(model)
		{
			model.PreMeshChange -= OnPreMeshChange;
			model.PostMeshChange -= OnPostMeshChange;
		}
	}

	private void Update()
	{
		if(!model)
		{
			return;
		}

		if (!m_isAttached)
		{
			AttachToModel();
		}

		if (rotationNeedFix)
		{
			// Runs every frame while the flag is set. Only the first ScarfAnimation found is
			// flagged.
			ScarfAnimation[] obj = gameObject.GetComponentsInChildren<ScarfAnimation>();
			if (obj.Length > 0)
            {
				obj[0].SetNeedFixRotation();
			}
		}
	}
}
