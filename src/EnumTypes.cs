/*
 * Shared enumerations for ads, UI navigation, leaderboards, networking, online tasks, audio,
 * terrain and store targeting. Most are plain lists numbered from 0 in the order written. A few
 * are bit masks, built by shifting 1 by another enum's value. The networking and surface enums
 * carry explicit numbers, so their values don't depend on where an entry sits.
 */
using UnityEngine;

public enum AdType
{
    Video,
    Playable,
    Offer,
}

public enum BackgroundLayer
{
    Near,
    Far,
    Distant,
}

public enum BlackboardMessageType
{
    None,
    Initialise,
    ApplyPowerup,
    Speech,
    UnlockMission
}

public enum BlackboardScreenState
{
    Lobby, 
    Countdown,
    Loading,
    Game,
    Pause, 
    Challenge,
    Points,
    Podium
}

[System.Serializable]
public enum ButtonSoundType
{
    Silent,
    Normal,
    Back,
    Subtle
}

/// <summary>
/// Note that the positions here are important, as CommentSystem needs to have an expression pane matching each of them.
/// </summary>
public enum CommentExpression
{
    /// <summary>
    /// Blank_Blink is pinned to 0, so the other expressions count 1 to 11 in order; None sits at
    /// -1, outside that range.
    /// </summary>
    None = -1,
    Blank_Blink = 0,
    Blank_Half,
    Blank_Wide,
    Grrr_Blink,
    Grrr_Half,
    Grrr_Wide,
    Roar_Blink,
    Roar_Half,
    Roar_Wide,
    Talk_Blink,
    Talk_Half,
    Talk_Wide
}

/// <summary>
/// One bit per CommentExpression, found by shifting 1 by the expression's value: Grrr_Half is 4, so
/// its flag is 1 &lt;&lt; 4 = 16. None has no flag.
/// </summary>
public enum CommentExpressionFlags
{
    Blank_Blink = (1 << (int)CommentExpression.Blank_Blink),
    Blank_Half = (1 << (int)CommentExpression.Blank_Half),
    Blank_Wide = (1 << (int)CommentExpression.Blank_Wide),

    Grrr_Blink = (1 << (int)CommentExpression.Grrr_Blink),
    Grrr_Half = (1 << (int)CommentExpression.Grrr_Half),
    Grrr_Wide = (1 << (int)CommentExpression.Grrr_Wide),

    Roar_Blink = (1 << (int)CommentExpression.Roar_Blink),
    Roar_Half = (1 << (int)CommentExpression.Roar_Half),
    Roar_Wide = (1 << (int)CommentExpression.Roar_Wide),

    Talk_Blink = (1 << (int)CommentExpression.Talk_Blink),
    Talk_Half = (1 << (int)CommentExpression.Talk_Half),
    Talk_Wide = (1 << (int)CommentExpression.Talk_Wide)
}

public enum Difficulty
{
    Unknown,
    Easy,
    Hard,
}

[System.Serializable]
public enum DuckGroup
{
    World,
    UI,
    Music
}

/// <summary>
/// Bit mask: Front is 1, Back is 2 and Any is both, so 3; a test like (value &amp; Front) != 0 is
/// true for Front and for Any.
/// </summary>
public enum FootstepType
{
    Front = (1 << 0),
    Back = (1 << 1),
    Any = Front | Back
}

public enum GUIGestureType
{
    SwipeLeft,
    SwipeRight,
    SwipeUp,
    SwipeDown
}

public enum GUINavigationDir
{
    None,
    Up,
    Down,
    Left,
    Right
}

public enum LeaderboardEntryCategory
{
    SaveGame,
    Medal,
    Dummy,
    Online
}

public enum LeaderboardScope
{
    Local,
    Friends,
    Global,
    Custom
}

public enum LeaderboardSorting
{
    Descending,
    Ascending
}

public enum LeaderboardUnits
{
    Point,
    Second,
    Metre,
    None
}

public enum LeaderboardUserScope
{
    Local,
    Friends,
    Global
}

public enum LoginStatus
{
    Unknown,
    LoggedIn,
    LoggedOut,
}

public enum ModelDecorationCategory
{
    Physics,
    Audio,
    Effects
}

/// <summary>
/// Each category gets the bit 1 &lt;&lt; its ModelDecorationCategory value, so Physics is 1, Audio
/// 2 and Effects 4; PhysicsAndAudio is 3 and All is 7.
/// </summary>
public enum ModelDecorationCategoryMask
{
    None = 0,

    Physics = (1 << (int)ModelDecorationCategory.Physics),
    Audio = (1 << (int)ModelDecorationCategory.Audio),
    Effects = (1 << (int)ModelDecorationCategory.Effects),

    PhysicsAndAudio = Physics | Audio,
    All = Physics | Audio | Effects
}

public enum NetBluetoothStatus
{
    Unsupported,
    Supported
}

public enum NetCommType
{
    None,
    WiFi,
    Multipeer
}

public enum NetConnectionState
{
    None,
    Connecting,
    Negotiating,
    Ready,
    Stopping,
    Error
}

public enum NetDisconnectReason
{
    UserInitiated,
    ConnectionLost,
    ServerShutdown,
    ServerFull,
    ServerVersionMismatch,
    ServerKicked,
    Redirect
}

public enum NetMessageRecipient
{
    All,
    Server
}

/// <summary>
/// Every id is explicit and grouped in tens by topic, so reordering entries leaves values
/// unchanged; a new message needs a number not already used in this list.
/// </summary>
public enum NetMessageType
{
    NegotiateConnection = 100,
    UserQuitting = 101,

	SetPlayerDisplayName = 110,
    SetPlayerOnlinePlayerId = 111,
    SetPlayerAvatarName = 112,
    SetPlayerState = 113,

    SetMission = 119,
    VoteForMission = 120,
    RequestStartGame = 121,
    CancelStartGame = 122,
    SetMissionUnlocked = 123,

    ChallengeComplete = 130,
    AddPoints = 131,

    PowerupPickedUp = 140,
    PowerupUsed = 141,

    PlayerDead = 150,

    SendSpeech = 160,
    MessageRead = 170,

    IsPaused = 180,

    PingResponse = 190,
    AcceptConnection = 200,
    RejectConnection = 201,
    ServerQuitting = 202,

    BlackboardUpdate = 210,

    PingRequest = 220,
}

/// <summary>
/// Numbering starts at 1, so this type's default value, 0, names no member.
/// </summary>
public enum NetPauseReason
{
    None = 1,
    UserInput = 2,
    ApplicationSwitched = 3,
}

/// <summary>
/// Also starts at 1, so an unset value of 0 matches no reason.
/// </summary>
public enum NetRejectConnectionReason
{
    VersionMismatch = 1,
    ServerFull = 2,
    Kicked = 3
}

public enum NetState
{
    None,
    Starting,
    Ready,
    Stopping,
    Error
}

public enum NetWiFiStatus
{
    NotConnected,
    Connected
}

/// <summary>
/// Implicit values 0 to 17 follow the order listed, so moving an entry changes its number.
/// </summary>
public enum OnlineTaskPriority
{
    ServerStatus,
    Login,
    SubmitSupportTicket,
    LinkAccount,
    DownloadSaveGame,
    UploadSaveGame,
    NetworkTime,
    LoadEvents,
    LoadNews,
    LookupFriendsById,
    LookupFriends,
    UpdateDevice,
    UpdateProfile,
    SubmitHighScore,
    LoadLeaderboard,
    RankPrediction,
    SubmitRating,
    SubmitCountlyRequest
};

public enum OnlineTaskStatus
{
    Waiting,
    Processing,
    Finished
}

public enum Platform
{
    None,
    iOS,
    GooglePlay,
    Amazon,
    Nook,
    tvOS,
    Yodo1Android
}

public enum PowerupTarget
{
    Myself,
    AllOthers,
    SingleOther,
    Leader,
    All,
}

public enum ProductType
{
    Consumable,
    NonConsumable
}

public enum SaveGameMergeMode
{
    Normal,
    Overwrite
}

[System.Serializable]
public enum SoundGroup
{
    World,
    UI,
    World_NPCActorEffects,
    World_2D
}

public enum SpawnLayer
{
    Game,
    NPCs,
    Clouds,
}

/// <summary>
/// None is -1 and the surfaces are pinned to 0 through 7, so their numbers stay fixed if the list
/// is reordered.
/// </summary>
public enum SurfaceType
{
    None = -1,
    Snow = 0,
    Wood = 1,
    Cloud = 2,
    Ice = 3,
    Metal = 4,
    Sand = 5,
    Water = 6,
    Dust = 7
}

public enum TargetScoreSource
{
    Medal,
    Local,
    Friend,
    Global
}

/// <summary>
/// Marked as flags so stores combine with |, for example iOSAppStore | GooglePlay is 3.
/// </summary>
[System.Serializable]
[System.Flags]
public enum TargetStore
{
    iOSAppStore = (1 << 0),
    GooglePlay = (1 << 1),
    Amazon = (1 << 2),
    Nook = (1 << 3),
    Editor = (1 << 4),
}

/// <summary>
/// Values are set one by one and leave gaps; the zone entries take 27 through 31.
/// </summary>
public enum TerrainChunkSpawnFlags
{
    Start = 0,

    Flat = 1,
    Steep = 2,
    Cliff = 3,
    Cave = 4,
    Buildings = 10,

    Zone1 = 27,
    Zone2 = 28,
    Zone3 = 29,
    Zone4 = 30,
    Zone5 = 31,
}

[System.Serializable]
public enum TransitionSoundType
{
    Silent,
    Normal
}

public enum TutorialButtonAction
{
    NoButton,
    ShowWorldMap,
    ShowProfile,
    ShowShopBoosters,
    ShowPhotos,
}

/// <summary>
/// Note that the positions here are important, as CommentSystem needs to have a VoicePattern matching each of these in USACharacters.
/// </summary>
public enum VOEvent
{
    /// <summary>
    /// Values count from 0 in the order listed, so inserting an entry shifts every entry after it.
    /// </summary>
    Select,
    Initial,
    Chatter,
    AttachmentChatter,
    TitleChatter,
    Collide,
    Ignite,
    AttachmentIgnite,
    Jump,
    Land,
    BadLand,
    Attach,
    Detach,

    Mount,
    DismountWarning,
    AutoDismount,

    AddAttachment,
    TumbleTap,
    TumbleRecover,
    Piledrive,
    PiledriveTap,
    PiledriveRecover,
    Burn,
    KnockOver
}
