using System;
using UnityEngine;
using System.Collections.Generic;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class Bundle : ScriptableObject, IComparable
{
	[Serializable]
	public class PlatformDescriptor : IComparable
	{
		public Platform platform;
		public Mode mode;
		public int version;
		public string assetBundleName;
		public string remoteURL;
		public int size;
		
		public int CompareTo(object obj)
		{
			PlatformDescriptor other = obj as PlatformDescriptor;
			return platform.CompareTo(other.platform);
		}
	}

	public enum Mode
	{
		CommonResources,
		BundledResources,
		AssetBundle,
		Excluded,
	}

	public string basePath;
	public List<PlatformDescriptor> platforms;

	public int CompareTo(object obj)
	{
		Bundle other = obj as Bundle;
		return this.name.CompareTo(other.name);
	}
}
