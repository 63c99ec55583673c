/*
 * On Start, rebinds each listed skinned renderer's bones and root bone to transforms at the same
 * path under newRoot.
 */
using UnityEngine;

public class SkinnedMeshTransfer : MonoBehaviour {
    public SkinnedMeshRenderer[] renderers;
    public Transform newRoot;

    /// <summary>
    /// Builds the bone's path up to, but not including, its topmost ancestor, so Hand under
    /// Root/Spine/Arm gives Spine/Arm/Hand. It then looks that path up under the new root. The bone
    /// must have a parent, and a path that is not found gives null.
    /// </summary>
    public static Transform TransferBone(Transform oBoneOld, Transform oBoneNewRoot)
    {
        string boneName = oBoneOld.name;

        Transform oTransformTmp = oBoneOld.parent;
        while (oTransformTmp.parent != null)
        {
            boneName = oTransformTmp.name + "/" + boneName;
            oTransformTmp = oTransformTmp.parent;
        }

        Transform oBone = oBoneNewRoot.FindChild(boneName);

        return oBone;
    }

    public static void TransferBones(ref SkinnedMeshRenderer oSkinMeshRend, Transform oBoneNewRoot)
    {
        Transform[] oBones = oSkinMeshRend.bones;

        for (int i = 0; i < oSkinMeshRend.bones.Length; i++)
        {
            oBones[i] = TransferBone(oBones[i], oBoneNewRoot);           
        }

        oSkinMeshRend.bones = oBones;
        oSkinMeshRend.rootBone = TransferBone(oSkinMeshRend.rootBone, oBoneNewRoot);

    }

    void Start()
    {
        for (int i = 0; i < renderers.Length; ++i)
        {
            TransferBones(ref renderers[i], newRoot);
        }
    }

    void Update()
    {
    }
}
