/*
 * Stand-in for KTPlay's account manager: logging in with the game's user id gives a local guest
 * user whose id is derived from that id (stable across runs); the nickname is kept in memory.
 * Answers come through the callbacks the game passes. A stand-in: no KTPlay service is reached.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public class KTUser
{
	public string userId;
	public string nickname;
	public string headerUrl;
	public bool needPresentNickname;
	public int rank;
	public string score;
}

public class KTError
{
	public int code;
	public string description;
}

public class KTAccountManager
{
	static KTUser s_currentUser = null;
	static Action<bool, KTUser> s_loginStatusChanged;

	public static KTUser CurrentAccount { get { return s_currentUser; } }

	public static void SetLoginStatusChangeDelegate(Action<bool, KTUser> action)
	{
		s_loginStatusChanged = action;
	}

	public static void LoginWithGameUser(string gameUserId, Action<KTUser, KTError> callback)
	{
		if (s_currentUser == null || s_currentUser.userId != UserIdFor(gameUserId))
		{
			s_currentUser = new KTUser()
			{
				userId = UserIdFor(gameUserId),
				nickname = string.Empty,
				headerUrl = string.Empty,
				needPresentNickname = true,
				score = "0"
			};
		}
		if (s_loginStatusChanged != null)
		{
			s_loginStatusChanged(true, s_currentUser);
		}
		if (callback != null)
		{
			callback(s_currentUser, null);
		}
	}

	public static void SetNickname(string nickname, Action<KTUser, KTError> callback)
	{
		if (s_currentUser == null)
		{
			if (callback != null)
			{
				callback(null, new KTError() { code = 1, description = "not logged in" });
			}
			return;
		}
		s_currentUser.nickname = nickname;
		s_currentUser.needPresentNickname = string.IsNullOrEmpty(nickname);
		if (callback != null)
		{
			callback(s_currentUser, null);
		}
	}

	static string UserIdFor(string gameUserId)
	{
		byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(gameUserId ?? string.Empty));
		return "kt" + Convert.ToHexString(hash, 0, 8).ToLowerInvariant();
	}
}
