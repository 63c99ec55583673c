/*
 * Keeps the game's log lines (everything sent through Debug.Log*) for on-screen log panels such as
 * MultipeerTestGUI, with the time of the latest line so a panel redraws only when there is news.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MitaTra
{
	public static class Logger
	{
		public static List<string> Logs = new List<string>();
		public static DateTime LastLogDate;

		static Logger()
		{
			Application.logMessageReceived += OnLogMessageReceived;
		}

		static void OnLogMessageReceived(string condition, string stackTrace, LogType type)
		{
			Logs.Add(condition);
			LastLogDate = DateTime.Now;
		}
	}
}
