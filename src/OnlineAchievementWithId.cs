/*
 * Pairs an achievement template with the id that Awake gives its clone.
 */
using System;

[Serializable]
public class OnlineAchievementWithId
{
	public String id;
	public OnlineAchievement achievement;
}
