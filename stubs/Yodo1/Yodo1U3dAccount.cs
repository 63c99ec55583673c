/*
 * Stand-in for the Yodo1 account SDK (channel, QQ and WeChat sign-in, and the Android cloud
 * save bridge). Sign-in gives a local guest user whose id is this device's id; the cloud save
 * keeps values in memory and answers loads through the SDK's iCloud delegate. A stand-in: no
 * sign-in service is reached.
 */
using System.Collections.Generic;
using UnityEngine;

public class Yodo1U3dUser
{
	public string PlayedId;
}

public class Yodo1U3dAccount
{
	public static Yodo1U3dUser SubmittedUser { get; private set; }

	public static void submitUser(Yodo1U3dUser user)
	{
		SubmittedUser = user;
	}

	public static void login(int loginType, string extra)
	{
		Yodo1U3dUser user = new Yodo1U3dUser() { PlayedId = Yodo1U3dUtils.getDeviceId() };
		if (Yodo1U3dSDK.LoginDelegate != null)
		{
			Yodo1U3dSDK.LoginDelegate(1, user);
		}
	}

	public static void logout()
	{
		if (Yodo1U3dSDK.LogoutDelegate != null)
		{
			Yodo1U3dSDK.LogoutDelegate(1);
		}
	}
}

public class Yodo1U3dAccountForAndroid
{
	static Dictionary<string, string> s_cloud = new Dictionary<string, string>();

	public static void saveToCloud(string saveName, string saveValue)
	{
		s_cloud[saveName] = saveValue;
	}

	public static void loadToCloud(string saveName, string gameObjectName, string callbackMethod)
	{
		string value;
		bool found = s_cloud.TryGetValue(saveName, out value);
		if (Yodo1U3dSDK.ICloudGetValueDelegate != null)
		{
			Yodo1U3dSDK.ICloudGetValueDelegate(found ? 1 : 0, saveName, found ? value : string.Empty);
		}
	}
}
