/*
 * Component that names a music track and lists the bundles it uses.
 */
using UnityEngine;

public class MusicTrack : MonoBehaviour
{
	public string displayName;

	public Bundle[] bundles;
}
