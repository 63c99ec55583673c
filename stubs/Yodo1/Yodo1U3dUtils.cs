/*
 * Stand-in for the Yodo1 utility SDK: device id, publish channel, the Umeng remote switches,
 * share, "more games", the exit dialog and activation codes. The switches come from a plain
 * settings file (Yodo1OnlineParams.txt, "key=value" lines, shipped beside this file); shares are
 * recorded and answered as sent. Activation codes are checked against the codes the same file
 * issues ("ActivationCode.<code>=<reward>:<count>,..."), each redeemable once. A stand-in: no
 * Yodo1 or Umeng service is reached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

public class Yodo1U3dCallback
{
	public delegate void onResult(string result);
}

public class Yodo1U3dShareInfo
{
	public Yodo1U3dConstants.Yodo1SNSType SNSType;
	public string Title;
	public string Desc;
	public string Image;
	public string QrLogo;
	public string QrText;
	public string Url;
	public string GameLogo;
	public float GameLogoX;
	public float QrTextX;
	public float QrImageX;
}

public class Yodo1U3dUtils
{
	public const string ParamsFileName = "Yodo1OnlineParams.txt";
	const string ChannelKey = "PublishChannel";
	const string ActivationCodePrefix = "ActivationCode.";

	static Dictionary<string, string> s_params = null;

	/// <summary>The remote switches, loaded from the settings file on first use; the host or a test may change them.</summary>
	public static Dictionary<string, string> ConfigParams
	{
		get
		{
			if (s_params == null)
			{
				s_params = LoadParams();
			}
			return s_params;
		}
	}

	/// <summary>Every share the game sent, in order.</summary>
	public static List<Yodo1U3dShareInfo> Shares = new List<Yodo1U3dShareInfo>();

	public static string getDeviceId()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	public static string GetPublishChannelCode()
	{
		string channel;
		return ConfigParams.TryGetValue(ChannelKey, out channel) ? channel : string.Empty;
	}

	public static string getConfigParams_Umeng(string key)
	{
		string value;
		return ConfigParams.TryGetValue(key, out value) ? value : null;
	}

	public static bool CheckSNSInstalledWithType(Yodo1U3dConstants.Yodo1SNSType type)
	{
		return type != Yodo1U3dConstants.Yodo1SNSType.Yodo1SNSTypeNone;
	}

	public static void Share(Yodo1U3dShareInfo shareInfo)
	{
		Shares.Add(shareInfo);
		Debug.Log("[Yodo1 stand-in] share to " + shareInfo.SNSType + ": " + shareInfo.Desc);
		if (Yodo1U3dSDK.ShareDelegate != null)
		{
			Yodo1U3dSDK.ShareDelegate(true, shareInfo.SNSType);
		}
	}

	public static void ShowMoreGame()
	{
		Debug.Log("[Yodo1 stand-in] more games");
	}

	public static bool SwitchMoreGame()
	{
		return "on".Equals(getConfigParams_Umeng("MoreGame"));
	}

	/// <summary>
	/// The exit dialog: with no dialog to show, the player's choice is taken as "exit" (code 1).
	/// </summary>
	public static void exit(object gameObject, Yodo1U3dCallback.onResult callback)
	{
		if (callback != null)
		{
			callback("{\"code\":1}");
		}
	}

	static HashSet<string> s_usedCodes = new HashSet<string>();

	/// <summary>
	/// Answers code 1 with the code's rewards ({"reward":{name:count}}) for an issued code not yet
	/// used, else code 0 with the reason.
	/// </summary>
	public static void verifyActivationcode(string code, object gameObject, Yodo1U3dCallback.onResult callback)
	{
		string rewards = getConfigParams_Umeng(ActivationCodePrefix + code.Trim());
		Dictionary<string, object> answer = new Dictionary<string, object>();
		if (rewards == null)
		{
			answer["code"] = 0;
			answer["errorMsg"] = "invalid code";
		}
		else if (!s_usedCodes.Add(code.Trim()))
		{
			answer["code"] = 0;
			answer["errorMsg"] = "code already used";
		}
		else
		{
			Dictionary<string, object> reward = new Dictionary<string, object>();
			foreach (string part in rewards.Split(','))
			{
				string[] nameCount = part.Split(':');
				reward[nameCount[0].Trim()] = int.Parse(nameCount[1].Trim());
			}
			answer["code"] = 1;
			answer["reward"] = reward;
		}
		if (callback != null)
		{
			callback(Newtonsoft.Json.JsonConvert.SerializeObject(answer));
		}
	}

	static Dictionary<string, string> LoadParams()
	{
		Dictionary<string, string> result = new Dictionary<string, string>();
		string text = ReadParamsText();
		if (text == null)
		{
			return result;
		}
		foreach (string rawLine in text.Split('\n'))
		{
			string line = rawLine.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}
			int equals = line.IndexOf('=');
			if (equals > 0)
			{
				result[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
			}
		}
		return result;
	}

	static string ReadParamsText()
	{
		string path = Path.Combine(AppContext.BaseDirectory, ParamsFileName);
		if (File.Exists(path))
		{
			return File.ReadAllText(path);
		}
		using (Stream stream = typeof(Yodo1U3dUtils).Assembly.GetManifestResourceStream(ParamsFileName))
		{
			if (stream == null)
			{
				return null;
			}
			using (StreamReader reader = new StreamReader(stream))
			{
				return reader.ReadToEnd();
			}
		}
	}
}
