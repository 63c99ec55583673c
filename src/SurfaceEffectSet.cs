/*
 * A component holding an editable list of surface effect configurations.
 */
using System.Collections.Generic;
using UnityEngine;

public class SurfaceEffectSet : MonoBehaviour {
	public List<SurfaceEffect> list = new List<SurfaceEffect>();
}
