/*
 * Stand-ins for the game's own Java helper classes that the scripts reach through
 * AndroidJavaClass: the data path helper and the runtime permission helper. There is no Android
 * device: the data path is a folder under the host's data folder, and a permission request is
 * granted (there is no user to refuse it). Register() hands them to the AndroidJavaClass
 * stand-in by their Java class names. Stand-ins.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AndroidStandIns
{
	/// <summary>com.altedor.shared.PathUtils</summary>
	public static class PathUtils
	{
		public static string getDataPath(string folderName)
		{
			string path = Path.Combine(Application.persistentDataPath, folderName);
			Directory.CreateDirectory(path);
			return path;
		}
	}

	/// <summary>com.mitatrastudios.shared.PermissionUtils</summary>
	public static class PermissionUtils
	{
		static HashSet<string> s_granted = new HashSet<string>();

		public static bool isGranted(string permission)
		{
			return s_granted.Contains(permission);
		}

		public static void request(string permission, int requestCode)
		{
			s_granted.Add(permission);
		}
	}

	public static class AndroidJava
	{
		public static void Register()
		{
			AndroidJavaClass.HostRegister("com.altedor.shared.PathUtils", typeof(PathUtils));
			AndroidJavaClass.HostRegister("com.mitatrastudios.shared.PermissionUtils", typeof(PermissionUtils));
		}
	}
}
