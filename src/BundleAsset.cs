/*
 * Wraps a loaded object so it can be plugged into the materials, models or sounds that use it:
 * Link assigns that one object to every listed target and Unlink sets them back to null. Assets
 * sort by their object's name.
 */
using System;

using UnityEngine;


public abstract class BundleAsset : IComparable
{
	public UnityEngine.Object obj;
	
	public T GetObject<T>() where T : UnityEngine.Object
	{
		// A wrong type gives null, so linking a mismatched object clears the targets instead of
		// failing.
		return obj as T;
	}
	
	public int CompareTo(object obj)
	{
		BundleAsset other = obj as BundleAsset;
		// Both wrapped objects must be set, because their names are read directly.
		return this.obj.name.CompareTo(other.obj.name);
	}

	public abstract void Link();
	public abstract void Unlink();
}

[Serializable]
public class BundleAsset_Texture: BundleAsset
{
	public Material[] linkedMaterials;
	
	public override void Link()
	{
		foreach(Material mat in linkedMaterials)
		{
			mat.mainTexture = GetObject<Texture>();
		}
	}
	
	public override void Unlink()
	{
		foreach(Material mat in linkedMaterials)
		{
			mat.mainTexture = null;
		}
	}
}

[Serializable]
public class BundleAsset_ModelMesh: BundleAsset
{
	public Model[] linkedModels;
	
	public override void Link()
	{
		foreach(Model model in linkedModels)
		{
			model.mesh = GetObject<ModelMesh>();
		}
	}

	public override void Unlink()
	{
		foreach(Model model in linkedModels)
		{
			model.mesh = null;
		}
	}
}

[Serializable]
public class BundleAsset_AudioClip : BundleAsset
{
	public Sound[] linkedSounds;
	
	public override void Link()
	{
		foreach(Sound sound in linkedSounds)
		{
			sound.clip = GetObject<AudioClip>();
		}
	}
	
	public override void Unlink()
	{
		foreach(Sound sound in linkedSounds)
		{
			sound.clip = null;
		}
	}
}
