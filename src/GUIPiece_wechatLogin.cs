/*
 * The sign-in panel of the WeChat channels: sign in with WeChat or QQ through the platform SDK,
 * or play as a guest (remembered in PlayerPrefs "guestLogin"). It closes once signed in.
 */
using UnityEngine;

public class GUIPiece_wechatLogin : GUIPiece
{
	/// <summary> The SDK's login type codes. </summary>
	public string wechatLoginType = "1";
	public string qqLoginType = "2";

	public GUIButton wechatButton;
	public GUIButton qqButton;
	public GUIButton guestButton;

	private void OnButtonClicked(GUIButton button)
	{
		if (button == wechatButton)
		{
			Yodo1SDKManager.QQAndWechatLogin(wechatLoginType);
		}
		else if (button == qqButton)
		{
			Yodo1SDKManager.QQAndWechatLogin(qqLoginType);
		}
		else
		{
			PlayerPrefs.SetInt("guestLogin", 1);
			Hide();
		}
	}

	private void OnLoginResult(string message)
	{
		if (Yodo1SDKManager.instance.isQQorWechatLogin())
			Hide();
	}

	protected override void OnShowing()
	{
		base.OnShowing();
		Yodo1SDKManager.loginCallBack += OnLoginResult;
	}

	protected override void OnHiding()
	{
		base.OnHiding();
		Yodo1SDKManager.loginCallBack -= OnLoginResult;
	}

	protected override void Awake()
	{
		base.Awake();
		wechatButton.Clicked += OnButtonClicked;
		qqButton.Clicked += OnButtonClicked;
		guestButton.Clicked += OnButtonClicked;
	}
}
