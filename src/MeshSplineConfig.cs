using UnityEngine;

// Defines a base spline which worldspace objects can use to spawn themselves
// along their transform.
public class MeshSplineConfig : MonoBehaviour
{
    [System.Serializable]
    public class MeshConfig
    {
        public Mesh mesh;
        public Material material;
        public Vector3 position;
        public Vector3 rotation;
        public Vector3 scale = Vector3.one;
        /// <summary>
        /// If any entry is destroyable, the spline using this config knocks out segments when the
        /// threat reaches them.
        /// </summary>
        public bool destroyable;
        public Vector3 randomAngleOffset = Vector3.zero;
    }

    // Meshes which all share the same spline.
    public MeshConfig[] meshes;
}
