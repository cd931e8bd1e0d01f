/*
 * Holds the game's shared state as static fields, so every script reads and writes the same values
 * without passing references. The fields cover ad objects and their reward flags, network and turn
 * flags, network message codes, dino movement and timer limits, board positions, player names with
 * win and loss counts, and the roster of selectable dinos. The MAX_ limits are static fields
 * rather than const, so code can change them at run time. The message codes and the dino speed and
 * distance values are const.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;

public partial class Globals : MonoBehaviour {

    public static bool debugLogFlag = true;
    // AdMob用
    public static BannerView bannerView = null;
    /// <summary>
    /// Each rewarded-video ad object has its own bool beside it, so the new-card and more-life
    /// rewards are tracked separately.
    /// </summary>
    public static RewardBasedVideoAd rewardBasedVideoNewCard = null;
    public static bool OnAdRewardedNewCardHandlerFlag = false;
    public static RewardBasedVideoAd rewardBasedVideoMoreLife = null;
    public static bool OnAdRewardedMoreLifeHandlerFlag = false;

    public static bool g_UseAdmobFlag = true;

    // Local はサーバーとして動作するかどうかを格納するフラグ
    public static bool g_ServerFlag = false;
    // multi mode はマルチモードかどうかを格納するフラグ
    public static bool g_MultiModeFlag = false;
    // 進行フラグ
    public static bool g_PlayOnFlag = false; // 試合中かどうか

    // Level は難易度を表すフラグ
    public static DiffcultyEnum g_DiffcultyStoneCount = DiffcultyEnum.SIX_STONE_MODE;
    // PlayState はゲームの状態を表すフラグ
    public static PlayStateEnum g_PlayState = PlayStateEnum.START_STATE;

    public static bool g_ServerFirstTurnFlag = false;
    public static bool g_MyTurnFlag = false;

    public static bool g_NetworkConnectedFlag = false;
    /// <summary>
    /// MyNetworkDiscovery sets this to true on the first broadcast it handles, and it ignores
    /// further broadcasts while this stays true.
    /// </summary>
    public static bool g_ReceivedBroadCastMsgFlag = false;

    public static bool g_waitPlayerInfoMsgFlag = false;
    public static bool g_regHandlerFlag = false;

    public static bool g_matchJoinFlag = false;

    public static int g_heartBeatCounter = 0;

    public static int g_connClientId = 0;

    public const int MAGIC_CODE = 25772599;
    /// <summary>
    /// The ten message-type codes run consecutively from 1101 to 1110, and each has a message class
    /// of matching name in MessageBase.cs.
    /// </summary>
    public const Int16 MSG_TYPE_CONNECT_REQUEST = 1101;
    public const Int16 MSG_TYPE_CONNECT_RESPONSE = 1102;
    public const Int16 MSG_TYPE_DISCONNECT_REQUEST = 1103;
    public const Int16 MSG_TYPE_PLAYER_INFO = 1104;
    public const Int16 MSG_TYPE_START_TURN = 1105;
    public const Int16 MSG_TYPE_END_TURN = 1106;
    public const Int16 MSG_TYPE_PLAY_CONTENT = 1107;
    public const Int16 MSG_TYPE_END_GAME = 1108;
    public const Int16 MSG_TYPE_HEARTBEAT = 1109;
    public const Int16 MSG_TYPE_PLAY_CONT_ACK = 1110;

    public const float c_DinoMoveSpeed = 15.0f;
    public const float c_DinoRunSpeed = 50.0f;
    public const float c_DinoAttackDistance = 15.0f;  // between dinos

    /// <summary>
    /// Equals the nine entries of g_DinoSelectInfos, whose dinoIndex values run from 1 to 9.
    /// </summary>
    public static int MAX_DINO_COUNT = 9;
    public static int MAX_POSITION_COUNT = 11; // Position count from left is 4, 8, 11

    public static int MAX_TURN_TIMER_COUNT = 30;
    public static int MAX_ATTACK_TIME_COUNT = 180;
    /// <summary>
    /// At 60 ticks per second, 1800 gives the noted 30 seconds.
    /// </summary>
    public static int MAX_CONNECT_TIMER_COUNT = 1800; // 30(sec)
    public static int MAX_PATH_BUTTON_COUNT = 8;
    public static int MAX_PATH_BUTTON_IMAGE_COUNT = 5;
    public static int GAME_END_DINO_COUNT = 0;
    public static int MAX_PHOTON_ROOM_COUNT = 50;

    public static int SERVER_SIDE_DINO_START_POS = 1; // position 1 is the first dino position on the server side
    public static int CLIENT_SIDE_DINO_START_POS = 9; // position 9 is the first dino position on the client side
    public static int DEFAULT_LIFE_COUNTS = 5;
    /// <summary>
    /// Eleven points on the y = 0 plane, one per position, so the length must stay equal to
    /// MAX_POSITION_COUNT. They form columns at x = 48, 24, 0, -24 and -48 holding 3, 1, 3, 1 and 3
    /// points.
    /// </summary>
    public static Vector3[] positionArray = 
        {new Vector3(48, 0, -37), new Vector3(48, 0, -13), new Vector3( 48, 0,  10),
         new Vector3(24, 0, -13), new Vector3( 0, 0, -37), new Vector3(  0, 0, -13), new Vector3( 0, 0,  10),
         new Vector3(-24, 0,-13), new Vector3(-48, 0, -37), new Vector3(-48, 0, -13), new Vector3(-48, 0,  10)};

    public static string myPlayerName = string.Empty;
    public static string opPlayerName = string.Empty;
    public static int myWinCount = 0;
    public static int myLoseCount = 0;
    public static int opWinCount = 0;
    public static int opLoseCount = 0;

    public static int g_ComActionDinoIndex = 0;

    // the teams picked on the selection screen; copies, so REPLAY starts them again
    public static List<DinoInfo> playerDinoList;

    /// <summary>
    /// In every entry attackValue + magicValue + defenseValue totals 100, for example 70 + 10 + 20
    /// for index 1. The newline inside most names splits them over two lines. HPBar.setPowerImage
    /// picks a sprite with dinoIndex - 1, so indexes start at 1.
    /// </summary>
    public static DinoSelectInfo[] g_DinoSelectInfos = 
        { new DinoSelectInfo() { dinoIndex = 1, dinoName = "TIRANO\nSAURUS", attackValue = 70, magicValue = 10, defenseValue = 20},
          new DinoSelectInfo() { dinoIndex = 2, dinoName = "CARNO\nTAURUS", attackValue = 40, magicValue = 30, defenseValue = 30},
          new DinoSelectInfo() { dinoIndex = 3, dinoName = "STEGOS\nSAURUS", attackValue = 50, magicValue = 30, defenseValue = 20},
          new DinoSelectInfo() { dinoIndex = 4, dinoName = "VELOCI\nRAPTOR", attackValue = 70, magicValue = 10, defenseValue = 20},
          new DinoSelectInfo() { dinoIndex = 5, dinoName = "SPINO\nSAURUS", attackValue = 20, magicValue = 50, defenseValue = 30},
          new DinoSelectInfo() { dinoIndex = 6, dinoName = "PARASA\nUROLOPHUS", attackValue = 20, magicValue = 60, defenseValue = 20},
          new DinoSelectInfo() { dinoIndex = 7, dinoName = "BRONTO\nSAURUS", attackValue = 40, magicValue = 10, defenseValue = 50},
          new DinoSelectInfo() { dinoIndex = 8, dinoName = "TRICERATOPS", attackValue = 60, magicValue = 20, defenseValue = 20},
          new DinoSelectInfo() { dinoIndex = 9, dinoName = "ANKYLO\nSAURUS", attackValue = 70, magicValue = 20, defenseValue = 10}
        };
}
