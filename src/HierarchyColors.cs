using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
[ExecuteInEditMode]
#endif

public class HierarchyColors : MonoBehaviour 
{
	[System.Serializable]
	public class HierarchyPatterns
	{
		public string							startsWith;					// pattern to match for start of string
		public Color							color = Color.white;		// color to apply to this pattern
		public float							bkgOpacity = 0.05f;			// background color opacity
	}
	public HierarchyPatterns[] patterns;	
    public HierarchyColors() { }
}
