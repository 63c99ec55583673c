using UnityEngine;

public class Debug_ModelScaler : MonoBehaviour 
{
	#if USE_ART_DEBUG
	void OnGUI()
	{
		if(GUILayout.Button("+"))
		{
			foreach(Renderer child in gameObject.GetComponentsInChildren<Renderer>(true))
				child.transform.localScale += new Vector3(.1f,.1f,.1f);
			
		}
		if(GUILayout.Button("-"))
		{
			foreach(Renderer child in gameObject.GetComponentsInChildren<Renderer>(true))
				child.transform.localScale -= new Vector3(.1f,.1f,.1f);
			
		}
	}
	#endif
}
