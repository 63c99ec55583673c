/*
 * scratch
 */
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class MetaTests
{
	ITestOutputHelper m_out;
	public MetaTests(ITestOutputHelper output) { m_out = output; }

	[Fact]
	public void Explore()
	{
		Session session = TestGame.Start();
		session.Execute("wait 4");
		m_out.WriteLine(session.Execute("screen"));
		foreach (GUIButton b in Object.FindObjectsOfType<GUIButton>()) if (b.name == "closeButton" && b.gameObject.activeInHierarchy) m_out.WriteLine("cb " + b.transform.parent.name + " " + (b == GUIScreen.Get<GUIScreen_Tutorials>().closeButton));
		m_out.WriteLine("blocked " + GUIScreenManager.IsBlocked + " " + GUIScreen.Get<GUIScreen_Tutorials>().IsTransitioning + " " + GUIScreen.Get<GUIScreen_TitleLoad>().IsTransitioning);
		m_out.WriteLine("click:" + session.Execute("click closeButton"));
		m_out.WriteLine("viewedA " + SaveGameManager.GetProperty("Tutorial-Tutorial_Controls") + " " + TutorialManager.Instance.HasUnviewedPageSets());
		m_out.WriteLine(session.Execute("screen"));
		session.Execute("wait 1");
		m_out.WriteLine("viewed " + SaveGameManager.GetProperty("Tutorial-Tutorial_Controls") + " " + TutorialManager.Instance.HasUnviewedPageSets());
		Mission tt = MissionManager.Instance.mainMissions[1];
		m_out.WriteLine("unlocked " + tt.Unlocked + " coins " + SaveGameManager.Coins + " try " + SaveGameManager.GetTryMapCount(tt.name));
		SaveGameManager.AddCoins(1000);
		SaveGameManager.CoinBuyItem(tt.CoinCost, tt.name, 1);
		m_out.WriteLine("unlocked " + tt.Unlocked + " coins " + SaveGameManager.Coins);
		m_out.WriteLine("viewed " + SaveGameManager.GetProperty("Tutorial-Tutorial_Controls") + " " + TutorialManager.Instance.HasUnviewedPageSets());
		MissionManager.Instance.SelectMainMission(tt);
		session.Execute("wait 2");
		m_out.WriteLine("mission " + Mission.Instance.name);
		m_out.WriteLine(session.Execute("screen"));
		m_out.WriteLine(session.Execute("click button"));
		session.Execute("wait 5");
		m_out.WriteLine(session.Execute("screen"));
		m_out.WriteLine("running " + Mission.Instance.IsRunning + " player " + (Player.Instance ? Player.Instance.transform.position.ToString() : "none"));
		session.Execute("wait 60");
		m_out.WriteLine(session.Execute("screen"));
		m_out.WriteLine("running " + Mission.Instance.IsRunning + " score " + Mission.Instance.Score + " dist " + Mission.Instance.CurrentDistance);
		var lb = SaveGameManager.GetLeaderboard(tt.MissionId);
		m_out.WriteLine("lb " + (lb == null ? "null" : lb.ToString()));
	}
}
