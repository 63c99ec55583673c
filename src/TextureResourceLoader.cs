/*
 * Shows a texture loaded by name from the Resources folder on a UITexture; the texture before is
 * dropped. IsLoaded tells whether the last name gave a texture.
 */
using UnityEngine;

public class TextureResourceLoader : MonoBehaviour
{
	public UITexture target;
	/// <summary> Resources folder the names are looked up in. </summary>
	public string folder = "Texture/";

	private string m_textureName;

	public bool IsLoaded { get { return target && target.mainTexture; } }

	public string TextureName
	{
		get { return m_textureName; }
		set
		{
			m_textureName = value;
			Texture texture = string.IsNullOrEmpty(value) ? null : Resources.Load<Texture>(folder + value);
			if (target)
				target.mainTexture = texture;
		}
	}
}
