/*
 * Small helpers shared by the game's screens: the common popup (GUIPiece_Tip), NGUI colour codes
 * in label text, render order of effects drawn over the UI, and icon names of locations.
 */
using UnityEngine;

public static class GameTools
{
	/// <summary> Shows the common popup: title and description terms, OK (or Sure/Cancel, Buy/Cancel). </summary>
	public static void PopWindows(string title, string description, GUIPiece_Tip.delegateDo sure = null, GUIPiece_Tip.delegateDo cancel = null, GUIPiece_Tip.ETipType type = GUIPiece_Tip.ETipType.singleButton)
	{
		GUIPiece.Get<GUIPiece_Tip>().ShowTip(title, description, sure, cancel, type);
	}

	/// <summary> The text wrapped in an NGUI colour code, e.g. "[ff5353]text[-]". </summary>
	public static string SetEncodeColor(string text, string hexColor)
	{
		return "[" + hexColor + "]" + text + "[-]";
	}

	/// <summary> Draws the component's renderer in the given render queue (e.g. in front of the UI). </summary>
	public static void SetRenderQueue<T>(T component, int renderQueue) where T : Component
	{
		Renderer renderer = component.GetComponent<Renderer>();
		if (renderer)
			renderer.material.renderQueue = renderQueue;
	}

	/// <summary> The round icon of a location (mission) item. </summary>
	public static string GetLocationCircleIcon(Item item)
	{
		return item.iconName + "_circle";
	}

	/// <summary> The round icon of the location a shop value unlocks, by the location's name. </summary>
	public static string GetLockMapIconName(string missionName)
	{
		Item mission = ItemManager.Instance ? ItemManager.Instance.GetItem(missionName) : null;
		return mission ? GetLocationCircleIcon(mission) : string.Empty;
	}

	/// <summary> The community service's leaderboard id for a mission leaderboard: the same id. </summary>
	public static string GetKTLeaderBoardID(string leaderboardId)
	{
		return leaderboardId;
	}
}
