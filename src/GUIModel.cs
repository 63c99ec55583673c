/*
 * A 3D model shown in the UI (an item, a reward or a starting mount): the model renderers under
 * this object. ResetRenderers rebuilds their meshes from their models, so a renderer whose model
 * was swapped shows the new one; SetBool sets an animator flag on all of them.
 */
using UnityEngine;

public class GUIModel : MonoBehaviour
{
	public void ResetRenderers()
	{
		foreach (ModelRenderer modelRenderer in GetComponentsInChildren<ModelRenderer>(true))
		{
			modelRenderer.RefreshMeshInstance();
		}
	}

	public void SendVOEvent2D(VOEvent voEvent, bool ignoreChance = true)
	{
		foreach (ModelRenderer modelRenderer in GetComponentsInChildren<ModelRenderer>(true))
		{
			modelRenderer.SendVOEvent2D(voEvent, ignoreChance);
		}
	}

	public void SetBool(string parameter, bool value)
	{
		foreach (ModelRenderer modelRenderer in GetComponentsInChildren<ModelRenderer>(true))
		{
			modelRenderer.SetBool(parameter, value);
		}
	}
}
