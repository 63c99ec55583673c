/*
 * The Wi-Fi multiplayer jobs over this machine's network: the player hosts from the title (the server starts, shows
 * its game code and announces itself), the game is discovered, a second player joins by the game code and both reach
 * the lobby, a countdown is cancelled, rounds of Point Rush and Challenge Attack are played to the podium (points,
 * challenges, pause, powerups), rejections, a client quitting and the host leaving; then the rules they rest on
 * (message routing, the game code). A process holds one game, so the other side is driven with the net classes
 * directly: a TNet client speaking the game's message frames as NetClientImpl_TNet does, or, for the game joining
 * a host, the game's server transport with a blackboard.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;
using Xunit;

public class NetTests
{
	/// <summary>A joining player on the wire: connects, joins the game channel, negotiates, records what the host sends.</summary>
	class Joiner
	{
		public TNet.GameClient Client = new TNet.GameClient();
		public List<KeyValuePair<NetMessageType, object[]>> Received = new List<KeyValuePair<NetMessageType, object[]>>();
		public bool Closed;
		public int Uid;

		public Joiner(IPAddress host, int uid, byte version)
		{
			Uid = uid;
			Client.playerName = uid.ToString();
			Client.onConnect = (ok, message) => { if (ok) Client.JoinChannel(1); };
			Client.onJoinChannel = (ok, message) => Send(NetMessageType.NegotiateConnection, version, "", uid, "{\"player_name\":\"P" + uid + "\",\"avatar_name\":\"\"}");
			Client.onDisconnect = () => Closed = true;
			Client.packetHandlers[(byte)TNet.Packet.ResponseRaw] = (packet, reader, source) =>
			{
				NetMessageType type = (NetMessageType)reader.ReadByte();
				object[] args = reader.ReadArray();
				Received.Add(new KeyValuePair<NetMessageType, object[]>(type, args == null ? null : (object[])args.Clone()));
			};
			Client.Connect(new IPEndPoint(host, NetManager.TCP_PORT), null);
		}

		public void Send(NetMessageType type, params object[] args)
		{
			BinaryWriter writer = Client.BeginSend((byte)TNet.Packet.RequestRaw);
			writer.Write((byte)type);
			writer.WriteArray(args);
			Client.EndSend();
		}

		/// <summary>The arguments of the last message of the type (accept and reject only when for this player), or null.</summary>
		public object[] Last(NetMessageType type)
		{
			object[] found = null;
			foreach (var m in Received)
			{
				object[] args = m.Value ?? new object[0];
				if (m.Key != type) continue;
				bool forOther = (type == NetMessageType.AcceptConnection || type == NetMessageType.RejectConnection) && (int)args[0] != Uid;
				if (!forOther) found = args;
			}
			return found;
		}
	}

	/// <summary>Runs host frames and the joiners' connections until the condition holds (at most ten seconds).</summary>
	static bool Pump(Session session, Func<bool> until, params Joiner[] joiners)
	{
		for (int i = 0; i < 300; ++i)
		{
			if (until()) return true;
			session.Wait(0.033f);
			foreach (Joiner j in joiners) j.Client.ProcessPackets();
			Thread.Sleep(2);
		}
		return until();
	}

	/// <summary>Opens the title's versus panel, in the profile's panel, and clicks one of its buttons once it takes clicks.</summary>
	static void ClickVersus(Session session, string button)
	{
		GUIScreen_Title.Versus versus = GUIScreen.Get<GUIScreen_Title>().versus;
		if (!versus.transition.IsShowing)
		{
			session.Execute("click profileButton");
			session.Execute("wait 1");
			session.Execute("click versus.button");
		}
		GUIButton target = button == "hostGameButton" ? versus.hostGameButton : versus.joinGameButton;
		Pump(session, () => versus.transition.IsShowing && !target.IsDisabled);
		session.Execute("click versus." + button);
	}

	static Session HostFromTheTitle()
	{
		Session session = TestGame.StartAtTitle();
		ClickVersus(session, "hostGameButton");
		Pump(session, () => NetServer.Instance.State == NetState.Ready && NetClient.Instance.IsConnected);
		return session;
	}

	[Fact]
	public void HostingShowsTheGameCodeAndTheGameIsDiscovered()
	{
		Session session = HostFromTheTitle();
		IPAddress local = NetUtilsTNet.DefaultLocalAddress;
		string code = NetUtilsTNet.GenerateGameCode(local);

		Assert.Equal(NetState.Ready, NetServer.Instance.State);
		Assert.True(Pump(session, () => session.Screen().Contains("gameCodeLabel: " + code + "\n")));

		NetDiscovery.Instance.Init();
		Assert.True(Pump(session, () => NetDiscovery.Instance.ServerList.Count > 0));
		NetDiscoveryServer found = NetDiscovery.Instance.ServerList[0];
		Assert.Equal(code, found.GameCode);
		Assert.Equal(SaveGameManager.LocalPlayerName, found.ServerName);

		// the host leaves: its shutdown announcement takes the game off the list
		NetServer.Instance.Shutdown();
		Assert.True(Pump(session, () => NetServer.Instance.State == NetState.None && NetDiscovery.Instance.ServerList.Count == 0), NetServer.Instance.State + " " + NetDiscovery.Instance.ServerList.Count + " " + (NetDiscovery.Instance.ServerList.Count > 0 ? NetDiscovery.Instance.ServerList[0].Address : ""));
		NetDiscovery.Instance.Shutdown();
	}

	[Fact]
	public void APlayerJoinsByGameCodeAndBothAreInTheLobbyUntilTheHostQuits()
	{
		Session session = HostFromTheTitle();
		IPAddress host = NetUtilsTNet.LookupGameCode(NetServer.Instance.GameCode);
		Joiner joiner = new Joiner(host, 1000002, NetManager.PROTOCOL_VERSION);

		Assert.True(Pump(session, () => joiner.Last(NetMessageType.AcceptConnection) != null && NetServer.Instance.ServerBlackboard.Players.Count == 2, joiner));
		Assert.True(Pump(session, () => NetClient.Instance.ClientBlackboard.Players.Exists(p => p.displayName == "P1000002"), joiner));

		// the snapshot on the wire holds both players
		Assert.True(Pump(session, () => joiner.Last(NetMessageType.BlackboardUpdate) != null, joiner));
		UnityEngine.GameObject go = new UnityEngine.GameObject("snapshot");
		ClientBlackboard copy = go.AddComponent<ClientBlackboard>();
		using (BinaryReader reader = new BinaryReader(new MemoryStream((byte[])joiner.Last(NetMessageType.BlackboardUpdate)[0])))
		{
			copy.Deserialise(reader);
		}
		Assert.Equal(2, copy.Players.Count);
		Assert.Contains(copy.Players, p => p.displayName == SaveGameManager.LocalPlayerName);

		// ping: the host asks every client in turn
		Assert.True(Pump(session, () => joiner.Last(NetMessageType.PingRequest) != null, joiner));

		// the host starts the countdown, the joiner cancels it: both stay in the lobby
		joiner.Send(NetMessageType.SetPlayerState, joiner.Uid, (byte)BlackboardPlayer.State.Ready);
		Assert.True(Pump(session, () => !GUIScreen.Get<GUIScreen_HubVersus>().goButton.IsDisabled && !GUIScreenManager.IsBlocked, joiner));
		session.Execute("click goButton");
		Assert.True(Pump(session, () => Snapshot(joiner).ScreenState == BlackboardScreenState.Countdown, joiner));
		joiner.Send(NetMessageType.CancelStartGame, joiner.Uid);
		Assert.True(Pump(session, () => Snapshot(joiner).ScreenState == BlackboardScreenState.Lobby && Snapshot(joiner).CountdownCancelPlayerUID == joiner.Uid, joiner));
		session.Wait(4f);
		Assert.Equal(BlackboardScreenState.Lobby, NetServer.Instance.ServerBlackboard.ScreenState);

		// the host leaves the lobby by the back key: the joiner is told, the connection ends, the hub shows again, then the title
		Assert.True(Pump(session, () => !GUIScreenManager.IsBlocked, joiner));
		session.Execute("back");
		Assert.True(Pump(session, () => joiner.Closed, joiner));
		Assert.NotNull(joiner.Last(NetMessageType.ServerQuitting));
		Assert.True(session.WaitForScreen("GUIScreen_Hub"));
		session.Execute("back");
		Assert.True(session.WaitForScreen("GUIScreen_Title"));
		Assert.True(Pump(session, () => NetServer.Instance.State == NetState.None));
	}

	[Fact]
	public void WrongVersionAndAFullGameAreRejectedAndAQuittingPlayerLeaves()
	{
		Session session = HostFromTheTitle();
		IPAddress host = NetUtilsTNet.LookupGameCode(NetServer.Instance.GameCode);

		Joiner old = new Joiner(host, 1000001, (byte)(NetManager.PROTOCOL_VERSION - 1));
		Assert.True(Pump(session, () => old.Last(NetMessageType.RejectConnection) != null, old));
		Assert.Equal((byte)NetRejectConnectionReason.VersionMismatch, old.Last(NetMessageType.RejectConnection)[1]);

		// the host and three players fill the game; a fourth is turned away
		Joiner[] joiners = { new Joiner(host, 1000002, 7), new Joiner(host, 1000003, 7), new Joiner(host, 1000004, 7), null };
		Assert.True(Pump(session, () => NetServer.Instance.ServerBlackboard.Players.Count == 4, joiners[0], joiners[1], joiners[2]));
		joiners[3] = new Joiner(host, 1000005, 7);
		Assert.True(Pump(session, () => joiners[3].Last(NetMessageType.RejectConnection) != null, joiners));
		Assert.Equal((byte)NetRejectConnectionReason.ServerFull, joiners[3].Last(NetMessageType.RejectConnection)[1]);
		Assert.Equal(4, NetServer.Instance.ServerBlackboard.Players.Count);

		// a player quits, then its connection ends: the host drops it
		joiners[0].Send(NetMessageType.UserQuitting, joiners[0].Uid);
		Assert.True(Pump(session, () => NetServer.Instance.ServerBlackboard.GetPlayerConnectionState(joiners[0].Uid) == BlackboardPlayer.ConnectionState.ManualQuit, joiners));
		joiners[0].Client.Disconnect();
		Assert.True(Pump(session, () => NetServer.Instance.ServerBlackboard.Players.Count == 3, joiners));
	}

	/// <summary>A player joins by the host's game code and is accepted into its lobby.</summary>
	static Joiner Join(Session session, int uid)
	{
		Joiner joiner = new Joiner(NetUtilsTNet.LookupGameCode(NetServer.Instance.GameCode), uid, NetManager.PROTOCOL_VERSION);
		Assert.True(Pump(session, () => joiner.Last(NetMessageType.AcceptConnection) != null && NetServer.Instance.ServerBlackboard.FindPlayerByUID(uid) != null, joiner));
		return joiner;
	}

	/// <summary>The last blackboard snapshot the joiner received, read as a client reads it.</summary>
	static ClientBlackboard Snapshot(Joiner joiner)
	{
		object[] args = joiner.Last(NetMessageType.BlackboardUpdate);
		if (args == null)
		{
			return null;
		}
		ClientBlackboard copy = new UnityEngine.GameObject("snapshot").AddComponent<ClientBlackboard>();
		using (BinaryReader reader = new BinaryReader(new MemoryStream((byte[])args[0])))
		{
			copy.Deserialise(reader);
		}
		return copy;
	}

	/// <summary>
	/// The joiner is ready in the lobby (with the mission it picked, if any), the host presses go; after the
	/// countdown both load the round and the game screen opens with the skier on the slope.
	/// </summary>
	static void StartRound(Session session, Joiner joiner, string mission)
	{
		joiner.Send(NetMessageType.SetPlayerState, joiner.Uid, (byte)BlackboardPlayer.State.Ready);
		if (mission != null)
		{
			joiner.Send(NetMessageType.SetMission, joiner.Uid, mission);
		}
		Assert.True(Pump(session, () => !GUIScreen.Get<GUIScreen_HubVersus>().goButton.IsDisabled && !GUIScreenManager.IsBlocked && NetClient.Instance.ClientBlackboard.MissionName == (mission ?? "Mission_Multiplayer_ChallengeAttack"), joiner));
		session.Execute("click goButton");
		Assert.True(Pump(session, () => NetServer.Instance.ServerBlackboard.ScreenState == BlackboardScreenState.Loading, joiner));
		joiner.Send(NetMessageType.SetPlayerState, joiner.Uid, (byte)BlackboardPlayer.State.Loaded);
		Assert.True(Pump(session, () => GUIScreenManager.CurrentScreen is GUIScreen_Game && Player.Instance && Player.Instance.Actor.OnGround, joiner));
		Assert.Equal(mission ?? "Mission_Multiplayer_ChallengeAttack", Mission.Instance.name);
	}

	[Fact]
	public void ARoundOfPointRushIsPlayedToThePodium()
	{
		Session session = HostFromTheTitle();
		Joiner joiner = Join(session, 1000002);
		// room above the points the host's skier picks up on the way, so that the joiner's points decide the winner
		Mission_Multiplayer pointRush = MissionManager.Instance.multiplayerMissions.Find(m => m.name == "Mission_Multiplayer_PointRush");
		pointRush.maxPoints = 50;
		StartRound(session, joiner, pointRush.name);
		int host = NetManager.Instance.LocalPlayerUID;

		// the host picks up a point, the joiner's points reach the host, and the snapshot carries both
		ServerBlackboard server = NetServer.Instance.ServerBlackboard;
		int hostPoints = server.FindPlayerByUID(host).gamePoints;
		Pool.Spawn(session.Scene.PrefabRoot.transform.Find("Point").gameObject, Player.Instance.transform.position, Quaternion.identity);
		joiner.Send(NetMessageType.AddPoints, joiner.Uid, 2);
		Assert.True(Pump(session, () => server.FindPlayerByUID(host).gamePoints > hostPoints && Snapshot(joiner).FindPlayerByUID(joiner.Uid).gamePoints == pointRush.startingPoints + 2, joiner));
		Assert.True(Pump(session, () => Snapshot(joiner).FindPlayerByUID(host).gamePoints == server.FindPlayerByUID(host).gamePoints, joiner));

		// the joiner pauses: the host's game pauses with it, and resumes
		joiner.Send(NetMessageType.IsPaused, true, joiner.Uid, (byte)NetPauseReason.UserInput);
		Assert.True(Pump(session, () => GUIScreenManager.CurrentScreen is GUIScreen_GamePause, joiner));
		joiner.Send(NetMessageType.IsPaused, false, joiner.Uid, (byte)NetPauseReason.UserInput);
		Assert.True(Pump(session, () => GUIScreenManager.CurrentScreen is GUIScreen_Game, joiner));

		// the joiner reaches the mission's points and wins: the podium shows the placements
		joiner.Send(NetMessageType.AddPoints, joiner.Uid, pointRush.maxPoints);
		Assert.True(Pump(session, () => GUIScreenManager.CurrentScreen is GUIScreen_GameNetPodium && Snapshot(joiner).ScreenState == BlackboardScreenState.Podium, joiner));
		Assert.Equal(1, Snapshot(joiner).FindPlayerByUID(joiner.Uid).gamePlacement);
		Assert.Equal(2, Snapshot(joiner).FindPlayerByUID(host).gamePlacement);
		GUIElementList placements = GUIScreen.Get<GUIScreen_GameNetPodium>().playerPlacementList;
		Assert.Equal("P1000002", placements.GetElementAt<GUIElement_GameNetPodiumPlacement>(0).nameLabel.text);
		Assert.Equal(SaveGameManager.LocalPlayerName, placements.GetElementAt<GUIElement_GameNetPodiumPlacement>(1).nameLabel.text);

		// home from the podium ends the round and the hosted game, and a trick shot picked up on the podium with it
		Assert.True(Pump(session, () => !GUIScreenManager.IsBlocked, joiner));
		Pool.Spawn(session.Scene.PrefabRoot.transform.Find("TrickShot").gameObject, Player.Instance.transform.position, Quaternion.identity);
		Assert.True(Pump(session, () => TrickShotManager.Instance.CurrentState == TrickShotManager.State.Offering, joiner));
		session.Execute("click homeButton");
		Assert.True(Pump(session, () => joiner.Closed && NetServer.Instance.State == NetState.None, joiner));
		Assert.True(session.WaitForScreen("GUIScreen_Title"));
		session.Wait(3f);
		Assert.True(GUIScreenManager.CurrentScreen is GUIScreen_Title);
	}

	[Fact]
	public void ARoundOfChallengeAttackHandsOutChallengesAndPowerupsHitTheOtherPlayer()
	{
		Session session = HostFromTheTitle();
		Joiner joiner = Join(session, 1000002);
		StartRound(session, joiner, null);
		int host = NetManager.Instance.LocalPlayerUID;
		int startingPoints = ((Mission_Multiplayer)Mission.Instance).startingPoints;

		// the host hands out a challenge: its intro shows on both sides, then the game resumes
		Assert.True(Pump(session, () => GUIScreenManager.CurrentScreen is GUIScreen_GameNetChallengeIntro, joiner));
		Assert.True(Pump(session, () => GUIScreenManager.CurrentScreen is GUIScreen_Game && Snapshot(joiner).ChallengeName != "", joiner));
		Assert.True(GUIPiece.Get<GUIPiece_GameNetChallenge>().IsShowing);

		// the joiner completes it first: the result screen shows, the joiner scores and the host, last, loses a point
		joiner.Send(NetMessageType.ChallengeComplete, joiner.Uid, Snapshot(joiner).ChallengeName);
		Assert.True(Pump(session, () => GUIScreenManager.CurrentScreen is GUIScreen_GameNetChallengeResult, joiner));
		Assert.True(Pump(session, () => GUIScreenManager.CurrentScreen is GUIScreen_Game && Snapshot(joiner).ScreenState == BlackboardScreenState.Game, joiner));
		Assert.Equal(startingPoints + 1, Snapshot(joiner).FindPlayerByUID(joiner.Uid).gamePoints);
		Assert.Equal(startingPoints - 1, Snapshot(joiner).FindPlayerByUID(host).gamePoints);

		// the joiner slaps the host: the host's skier takes the hit
		joiner.Send(NetMessageType.PowerupPickedUp, joiner.Uid, "Powerup_Slap");
		joiner.Send(NetMessageType.PowerupUsed, joiner.Uid, host);
		Assert.True(Pump(session, () => PowerupManager.Instance.GetComponentInChildren<Powerup_Slap>() != null, joiner));
		Assert.Equal(joiner.Uid, PowerupManager.Instance.GetComponentInChildren<Powerup_Slap>().OwnerPlayerUID);

		// the host picks one up and uses it: what it holds reaches the host's blackboard, and its hit the joiner
		Pool.Spawn(session.Scene.PrefabRoot.transform.Find("RandomPowerup").gameObject, Player.Instance.transform.position, Quaternion.identity);
		Assert.True(Pump(session, () => GUIPiece.Get<GUIPiece_GamePowerup>().HeldPowerup != null && Snapshot(joiner).FindPlayerByUID(host).powerupName != "", joiner));
		Powerup held = GUIPiece.Get<GUIPiece_GamePowerup>().HeldPowerup;
		Assert.True(Pump(session, () => !GUIScreenManager.IsBlocked, joiner));
		UICamera.HostClick(GUIPiece.Get<GUIPiece_GamePowerup>().button.gameObject);
		Assert.True(Pump(session, () => Snapshot(joiner).FindPlayerByUID(host).powerupName == "", joiner));
		bool hitsJoiner = held.target != PowerupTarget.Myself;
		Assert.Equal(hitsJoiner, Snapshot(joiner).FindPlayerByUID(joiner.Uid).messages.Exists(m => m.type == BlackboardMessageType.ApplyPowerup && m.dataString == held.name && m.dataInt == host));
	}

	/// <summary>
	/// A host on the wire, for the game as the joining side: the game's own server transport, and a blackboard that
	/// takes a joining player in and sends the snapshot, as NetServer does.
	/// </summary>
	class WireHost : ServerBlackboard
	{
		public NetServerImpl_TNet Impl;

		public void Start(int uid, string name)
		{
			AddPlayer(uid);
			SetPlayerConnectionState(uid, BlackboardPlayer.ConnectionState.Connected);
			SetPlayerDisplayName(uid, name);
			Impl = gameObject.AddComponent<NetServerImpl_TNet>();
			NetMsgRouter router = new NetMsgRouter();
			router.InitNetMsgHandlers(this);
			Impl.DataRecieved += (impl, data) => NetUtils.RouteRawPacket(this, router, data);
			Assert.True(Impl.Init());
		}

		[NetMsgHandler(NetMessageType.NegotiateConnection)]
		void Negotiate(byte version, string userData, int uid, string extraData)
		{
			AddPlayer(uid);
			Impl.OnConnectionAccepted(userData, uid);
			SetPlayerConnectionState(uid, BlackboardPlayer.ConnectionState.Connected);
			Impl.Send(NetMessageType.AcceptConnection, NetMessageRecipient.All, uid);
			SendSnapshot();
		}

		[NetMsgHandler(NetMessageType.SetPlayerState)]
		void PlayerState(int uid, BlackboardPlayer.State state)
		{
			SetPlayerState(uid, state);
			SendSnapshot();
		}

		void SendSnapshot()
		{
			using (MemoryStream s = new MemoryStream())
			using (BinaryWriter writer = new BinaryWriter(s))
			{
				Serialise(writer);
				writer.Flush();
				Impl.Send(NetMessageType.BlackboardUpdate, NetMessageRecipient.All, s.ToArray());
			}
		}
	}

	[Fact]
	public void TheGameJoinsAHostOnTheNetworkAndIsToldWhenTheHostLeaves()
	{
		Session session = TestGame.StartAtTitle();
		WireHost host = new GameObject("WireHost").AddComponent<WireHost>();
		host.enabled = false;
		host.Start(1000001, "Host");

		// the player joins the first game found: the lobby shows the host, and the player is ready in it
		ClickVersus(session, "joinGameButton");
		int uid = NetManager.Instance.LocalPlayerUID;
		Assert.True(Pump(session, () => host.FindPlayerByUID(uid) != null && host.FindPlayerByUID(uid).state == BlackboardPlayer.State.Ready));
		Assert.Contains("nameLabel: Host\n", session.Screen());
		Assert.Equal(NetCommType.WiFi, NetClient.Instance.CommType);

		// the host says goodbye and closes at once: the player is told the host has left
		host.Impl.Send(NetMessageType.ServerQuitting, NetMessageRecipient.All);
		host.Impl.Shutdown();
		Assert.True(Pump(session, () => session.Screen().Contains(GUIUtils.GetTermTranslation("MP_SERVER_SHUTDOWN"))));
		Assert.False(NetClient.Instance.IsConnected);

		// back at the title (by the hub), the player joins the next game found: its lobby shows the new host, and nothing of the last
		Assert.True(Pump(session, () => !GUIScreenManager.IsBlocked));
		session.Execute("back");
		Assert.True(session.WaitForScreen("GUIScreen_Hub"));
		session.Execute("back");
		Assert.True(session.WaitForScreen("GUIScreen_Title"));
		WireHost next = new GameObject("WireHost").AddComponent<WireHost>();
		next.enabled = false;
		next.Start(1000003, "Next");
		ClickVersus(session, "joinGameButton");
		Assert.True(Pump(session, () => next.FindPlayerByUID(uid) != null && next.FindPlayerByUID(uid).state == BlackboardPlayer.State.Ready));
		Assert.Contains("nameLabel: Next\n", session.Screen());
		Assert.DoesNotContain("The host has left the game.", session.Screen());
		next.Impl.Shutdown();
	}

	class Target
	{
		public List<string> Calls = new List<string>();
		[NetMsgHandler(NetMessageType.ServerQuitting)] void Quit() { Calls.Add("quit"); }
		[NetMsgHandler(NetMessageType.IsPaused)] void Paused(bool paused, int uid, NetPauseReason reason) { Calls.Add(paused + " " + uid + " " + reason); }
	}

	[Fact]
	public void TheRouterCallsPrivateHandlersConvertsEnumsAndIgnoresUnknownMessages()
	{
		Target target = new Target();
		NetMsgRouter router = new NetMsgRouter();
		router.InitNetMsgHandlers(target);

		// a frame as the transports carry it: id, then the argument array (an empty one reads back as null)
		NetUtils.RouteRawPacket(target, router, Frame(NetMessageType.IsPaused, true, 42, (byte)NetPauseReason.UserInput));
		NetUtils.RouteRawPacket(target, router, Frame(NetMessageType.ServerQuitting));
		NetUtils.RouteRawPacket(target, router, Frame(NetMessageType.AddPoints, 42, 5));
		router.Route(target, NetMessageType.IsPaused, new object[] { true });

		Assert.Equal(new[] { "True 42 UserInput", "quit" }, target.Calls);
	}

	static byte[] Frame(NetMessageType type, params object[] args)
	{
		using (MemoryStream s = new MemoryStream())
		using (BinaryWriter writer = new BinaryWriter(s))
		{
			writer.Write(NetUtilsTNet.GetRFCIdForMessageType(type));
			writer.WriteArray(args);
			writer.Flush();
			return s.ToArray();
		}
	}

	[Fact]
	public void AGameCodeLeadsBackToTheHostAndOnlyValidCodesDo()
	{
		IPAddress local = NetUtilsTNet.DefaultLocalAddress;
		Assert.Equal(local, NetUtilsTNet.LookupGameCode(NetUtilsTNet.GenerateGameCode(local)));
		int parsed;
		Assert.True(int.TryParse(NetUtilsTNet.GenerateGameCode(local), out parsed));

		Assert.Null(NetUtilsTNet.LookupGameCode("0"));
		Assert.Null(NetUtilsTNet.LookupGameCode("abc"));
		Assert.Null(NetUtilsTNet.LookupGameCode(uint.MaxValue.ToString()));
	}
}
