/*
 * Stand-in for the Yodo1 U3d SDK's constants: game type, ad events, payment results and kinds,
 * and the share targets. A stand-in: there is no Yodo1 SDK off the device.
 */
public class Yodo1U3dConstants
{
	public enum GameType
	{
		OFFLINE
	}

	public enum AdEvent
	{
		AdEventClose,
		AdEventFinish,
		AdEventDisplay
	}

	public enum PayStatus
	{
		PayCancel,
		PaySuccess,
		PayFail
	}

	public enum PayType
	{
		PayTypeSMS,
		PayTypeChannel
	}

	public enum Yodo1SNSType
	{
		Yodo1SNSTypeNone,
		Yodo1SNSTypeWeixinMoments,
		Yodo1SNSTypeWeixinContacts
	}
}
