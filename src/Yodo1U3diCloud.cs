/*
 * Static cloud-save helpers that hand save and load requests to the Android account bridge;
 * deleting is an empty method.
 */
using UnityEngine;
using System.IO;

public class Yodo1U3diCloud
{

	/// <summary>
	/// Saves to cloud.
	/// </summary>
	/// <param name="SaveName">Save name.</param>
	/// <param name="SaveValue">Save value.</param>
	public static void saveToCloud (string SaveName, string SaveValue)
	{
		Yodo1U3dAccountForAndroid.saveToCloud (SaveName, SaveValue);

	}

	/// <summary>
	/// Load cloud save.
	/// </summary>
	/// <param name="name">Name.</param>
	public static void loadToCloud (string name)
	{
		// Nothing is returned here: the bridge gets the SDK object's name and a callback method
		// name, so the loaded value arrives through that callback.
		Yodo1U3dAccountForAndroid.loadToCloud (name, Yodo1U3dSDK.SharedInstance.sdkGameObjectName,"Yodo1U3dSDKCallBackResult");
	}

	/// <summary>
	/// Deletes from cloud. Does nothing.
	/// </summary>
	/// <param name="fileName">File name.</param>
	public static void DeleteFromCloud (string fileName)
	{

	}
}
