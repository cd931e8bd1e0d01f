/*
 * Runs the multiplayer lobby screen and the Photon match messaging, and moves the game between its
 * scenes. multiPlayButtonFunction starts a Photon connection. While connectingFlag is set,
 * FixedUpdate calls probeNetworkPhoton, which joins the lobby, refreshes the room buttons, and
 * joins or creates "ROOM-n". A client then sends CONNECT_REQUEST, and the master client answers
 * with CONNECT_RESPONSE. Both sides then set Globals.g_NetworkConnectedFlag, and Update uses it to
 * move Multi → Manage → Play. All game messages are colon-separated strings sent through the
 * single RPC ReceiveMessageRPC, which dispatches on their prefix and writes results into Globals
 * or calls the scene's GameManager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;
using UnityEngine.SceneManagement;
using System.Net.Sockets;
using System.Collections.Generic;


public partial class NetworkManagerHUD_Custom : Photon.PunBehaviour
{
    public NetworkDiscovery discovery;
    public NetworkManager manager; 
    public Text multiDebugText;
    public Text selectRoomTitleText;
    public Text connectStatusText;
    public Button RoomPanelRightButton;
    public Button RoomPanelLeftButton;
    public GameObject modePanel;
    public GameObject roomPanel1;
    public GameObject roomPanel2;
    /// <summary>
    /// Gates every Photon path in this class; it starts true and multiPlayButtonFunction sets it
    /// true again.
    /// </summary>
    private bool photonUseFlag = true;
    private PhotonView myPhotonView;
    /// <summary>
    /// While this is true and no handshake has finished, FixedUpdate keeps probing;
    /// checkConnectStatus clears it when the tick count runs out.
    /// </summary>
    private bool connectingFlag = false;
    private bool photonInLobbyFlag = false;
    /// <summary>
    /// Set by the OnConnectedToMaster callback; probeNetworkPhoton will only try to join or create
    /// a room once it is true.
    /// </summary>
    private bool photonOnConnectedToMasterFlag = false;
    private bool photonInRoomFlag = false;
    /// <summary>
    /// Counts FixedUpdate ticks spent connecting; every new connect attempt or room choice resets
    /// it to 0.
    /// </summary>
    private int connectRetryTimer = 0;
    /// <summary>
    /// Never reset; only its multiples of 60 trigger work, so probing runs on every 60th
    /// FixedUpdate.
    /// </summary>
    private int probeNetworkTimer = 0;
    /// <summary>
    /// Room number chosen by the player, counting from 1, so it indexes arrays as usingRoomNumber -
    /// 1; 0 means no room has been chosen yet.
    /// </summary>
    private int usingRoomNumber = 0;
    /// <summary>
    /// Sprites 0, 1 and 2 are used for a free room, a room with one player waiting, and a full
    /// room.
    /// </summary>
    private Sprite [] roomImages;
    public Button [] RoomButtons;
    /// <summary>
    /// Per-room state, index = room number - 1: 1 is free, 2 has one player waiting, 3 is full.
    /// </summary>
    private int [] roomStatus = new int[Globals.MAX_PHOTON_ROOM_COUNT];

	void Start()
    {
        myPhotonView = GetComponent<PhotonView>();
        connectingFlag = false;
        connectRetryTimer = 0;
        usingRoomNumber = 0;
        // Needs at least three sprites under Resources/room_images, because updateRoomStatus reads
        // indices 0–2.
        roomImages = Resources.LoadAll<Sprite>("room_images");
        connectStatusText.text = string.Empty;
        // Clears the shared handshake flags so that a leftover true value can't skip straight to
        // the Manage scene.
        Globals.g_NetworkConnectedFlag = false;
        Globals.g_ReceivedBroadCastMsgFlag = false;
        RoomPanelRightButton.gameObject.SetActive(false);
        RoomPanelLeftButton.gameObject.SetActive(false);
        manager = GetComponent<NetworkManager>();
    }
    
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape only leaves to Title from the lobby scene; in other scenes the key is ignored
            // here.
            if (SceneManager.GetActiveScene().name == "Multi")
            {
                // Leaves Photon only if a lobby or room was actually joined.
                if (photonInLobbyFlag == true || photonInRoomFlag == true)
                {
                    closeNetwork();
                }
                Destroy(gameObject);
                SceneManager.LoadScene("Title");
            }
        }
        // Set on both sides once the CONNECT_REQUEST/RESPONSE handshake finishes; this is what
        // moves both players out of the lobby.
        if (Globals.g_NetworkConnectedFlag == true)
        {
            if (SceneManager.GetActiveScene().name == "Multi")
            {
                SceneManager.LoadScene("Manage");
            }
        }       
        // Play starts only once both player names are known and the shared dino list holds exactly
        // 6 entries. Opponent entries are appended by the PLAYER_INFO handler.
        if (SceneManager.GetActiveScene().name == "Manage" && 
            Globals.myPlayerName.Length > 0 && Globals.opPlayerName.Length > 0 && 
            Globals.playerDinoList != null && Globals.playerDinoList.Count == 6)
        {
            SceneManager.LoadScene("Play");          
        }
    }

    void FixedUpdate()
    {

        // Probing stops as soon as the handshake is done or connectingFlag has timed out.
        if (Globals.g_NetworkConnectedFlag == false && connectingFlag == true)
        {
            if (photonUseFlag == true)
            {
                probeNetworkPhoton();
            }
            // Counts one tick per FixedUpdate toward the connect timeout.
            checkConnectStatus();          
        }        
    }

    void OnGUI()
    {
        if (photonUseFlag == true)
        {
            if (Globals.debugLogFlag == true)
            { 
                // Shows Photon's detailed connection state as an on-screen label when debug
                // logging is enabled.
                GUILayout.Label(PhotonNetwork.connectionStateDetailed.ToString());
            }
        }
    }

    public override void OnJoinedLobby()
    {        
        if (photonUseFlag == true)
        {
            Debug.Log("Joined Lobby !");
            // Brings the first room panel into view; the arrow buttons move the panels by setting
            // x positions.
            roomPanel1.transform.localPosition = new Vector3(0, 100, 0);
            RoomPanelRightButton.enabled = true;
            // From now on, probeNetworkPhoton stops calling JoinLobby and instead refreshes rooms
            // and tries to enter one.
            photonInLobbyFlag = true;
        }
    }

    public override void OnConnectedToMaster()
    {
        Debug.Log("OnConnectedToMaster called !");
        photonOnConnectedToMasterFlag = true;
    }

    public override void OnJoinedRoom()
    {
        if (photonUseFlag == true)
        {
            // The player who created the room is normally its master client and takes the server
            // role. g_ServerFlag then selects the RPC target in the Send methods.
            if (PhotonNetwork.isMasterClient == true)
            {
                Debug.Log("Joined Room as MasterClient : " + PhotonNetwork.room.Name);
                Globals.g_ServerFlag = true;
            }
            else
            {
                Debug.Log("Joined Room as Client : " + PhotonNetwork.room.Name);
                Globals.g_ServerFlag = false;
            }
            connectStatusText.text = "ENTERED ROOM " + usingRoomNumber;
            photonInRoomFlag = true;
            // With photonInRoomFlag now true, this resets every button to free and marks only the
            // player's own room as waiting.
            updateRoomStatus();
            // Locks the room buttons so that a second room can't be picked while inside one.
            setAllRoomButtons(false);
        }       
    }
   
    private void checkConnectStatus()
    {
        connectRetryTimer++;
        // For example, if MAX_CONNECT_TIMER_COUNT is 300, probing stops on the 301st tick.
        // Pressing a room button or multiplayer again restarts it.
        if (connectRetryTimer > Globals.MAX_CONNECT_TIMER_COUNT)
        {
            connectingFlag = false;
            connectRetryTimer = 0;
            Globals.g_ReceivedBroadCastMsgFlag = false;
        }
    }

    private void setAllRoomButtons(bool flag)
    {
        // GetComponentsInChildren skips inactive children by default, so buttons on a disabled
        // object keep their state.
        Button[] roomPanel1Buttons = roomPanel1.GetComponentsInChildren<Button>();
        foreach (Button btn in roomPanel1Buttons)
        {
            btn.interactable = flag;
        }
        Button[] roomPanel2Buttons = roomPanel2.GetComponentsInChildren<Button>();
        foreach (Button btn in roomPanel2Buttons)
        {
            btn.interactable = flag;
        }               
    }

    private void disableAllButtons()
    {
        // Locks the mode choice once multiplayer begins, so a second connect can't be started.
        Button[] modePanelButtons = modePanel.GetComponentsInChildren<Button>();
        foreach (Button btn in modePanelButtons)
        {
            btn.interactable = false;
        }
    }

    public void singlePlayButtonFunction()
    {        
        // Single play skips Photon entirely and removes this HUD object before the Manage scene
        // loads.
        Globals.g_MultiModeFlag = false;
		Destroy(gameObject);
		SceneManager.LoadScene("Manage");
	}

	public void multiPlayButtonFunction()
    {
        photonUseFlag = true;        
        // The version string is passed to Photon with the connection settings; the lobby join
        // happens later in probeNetworkPhoton, not here.
        PhotonNetwork.ConnectUsingSettings("v1.0");
        PhotonNetwork.logLevel = PhotonLogLevel.ErrorsOnly;
        Globals.g_NetworkConnectedFlag = false;
        connectingFlag = true;
        connectRetryTimer = 0;
        Globals.g_MultiModeFlag = true;
        selectRoomTitleText.text = "SELECT ROOM";
        // The mode buttons are locked while the room buttons are unlocked, so the player can now
        // only pick a room.
        disableAllButtons();
        setAllRoomButtons(true);
        RoomPanelRightButton.gameObject.SetActive(true);
        RoomPanelLeftButton.gameObject.SetActive(true);
    }

    public void roomPanelRightButton()
    {
        // Slides panel 1 out of view and panel 2 into view. Only the components of the arrow
        // buttons are toggled, not their GameObjects.
        roomPanel1.transform.localPosition = new Vector3(2000, 100, 0);
        roomPanel2.transform.localPosition = new Vector3(0, 100, 0);
        RoomPanelRightButton.enabled = false;
        RoomPanelLeftButton.enabled = true;
    }

    public void roomPanelLeftButton()
    {
        roomPanel1.transform.localPosition = new Vector3(0, 100, 0);
        // Parks panel 2 off screen at x = 4000 while panel 1 returns to the centre.
        roomPanel2.transform.localPosition = new Vector3(4000, 100, 0);
        RoomPanelRightButton.enabled = true;
        RoomPanelLeftButton.enabled = false;
    }

    private void updateRoomStatus()
    {
        // Resets every room to free before applying what is known. RoomButtons must have at least
        // MAX_PHOTON_ROOM_COUNT entries.
        for (int ie = 0; ie < Globals.MAX_PHOTON_ROOM_COUNT; ie++)
        {
            roomStatus[ie] = 1;
            RoomButtons[ie].GetComponent<Image>().sprite = roomImages[0];
            RoomButtons[ie].interactable = true;
        }
        // Inside a room, the room list isn't used; only the player's own room is shown as waiting.
        if (photonInRoomFlag == true)
        {
            roomStatus[usingRoomNumber - 1] = 2;
            RoomButtons[usingRoomNumber - 1].GetComponent<Image>().sprite = roomImages[1];
        }
        else
        { 
            // Room names are expected as "ROOM-n". For example, "ROOM-3" splits into ["ROOM","3"],
            // so rNum is 3 and slot index 2 is updated. Names with another dash count, or numbers
            // out of range, are skipped.
            RoomInfo[] rooms = PhotonNetwork.GetRoomList();
            foreach (RoomInfo room in rooms)
            {
                string name = room.Name;
                int plNum = room.PlayerCount;
                string[] tokens = name.Split('-');
                if (tokens.Length == 2)
                {
                    int rNum;
                    if (int.TryParse(tokens[1], out rNum) && rNum > 0 && rNum <= Globals.MAX_PHOTON_ROOM_COUNT)
                    {
                        // One player means waiting (status 2); two means full (status 3), and that
                        // button is locked. Any other count leaves the room shown as free.
                        switch (plNum)
                        {
                            case 1:
                                roomStatus[rNum - 1] = 2;
                                RoomButtons[rNum - 1].GetComponent<Image>().sprite = roomImages[1];
                                break;
                            case 2:
                                roomStatus[rNum - 1] = 3;
                                RoomButtons[rNum - 1].GetComponent<Image>().sprite = roomImages[2];
                                RoomButtons[rNum - 1].interactable = false;
                                break;
                        }
                    }
                }
            }
        }
    }

    public void roomButtonFunction(int roomNumber)
    {
        // Only records the choice and restarts the connect timer; the actual join or create
        // happens on a later probeNetworkPhoton tick.
        usingRoomNumber = roomNumber;
        connectStatusText.text = "ENTERING ROOM " + usingRoomNumber;
        connectingFlag = true;
        connectRetryTimer = 0;
    }

    public int getRoomPlayerCount()
    {
        // Reads PhotonNetwork.room, so this only gives a count while the player is inside a room.
        return PhotonNetwork.room.PlayerCount;
    }
   
    private void probeNetworkPhoton()
    {        
        probeNetworkTimer++;
        // The work below runs only when the counter reaches 60, 120, 180 and so on.
        if ((probeNetworkTimer % 60) == 0)
        {                        
            if (!photonInLobbyFlag)
            {
                if (PhotonNetwork.connected == true)
                { 
                    // The saved player name becomes the Photon user id before the lobby is joined.
                    PhotonNetwork.AuthValues.UserId = SaveInfo.getSavedPlayerName(); 
                    PhotonNetwork.JoinLobby(); 
                }
            }
            else
            {
                // The room list is refreshed only while outside a room; the in-room view is set
                // once by OnJoinedRoom.
                if (PhotonNetwork.GetRoomList() != null && photonInRoomFlag == false)
                {
                    multiDebugLog("RoomList Count : " + PhotonNetwork.GetRoomList().Length);                   
                    updateRoomStatus();
                }
                if (usingRoomNumber > 0)
                {
                    if (!photonInRoomFlag)
                    {                        
                        // Decides by the cached roomStatus. For example, if usingRoomNumber is 4
                        // and roomStatus[3] is 2, it joins "ROOM-4". If the status is 1, it
                        // creates "ROOM-4" for 2 visible players. A full room (3) gets no attempt.
                        if ((PhotonNetwork.inRoom == false) && (photonOnConnectedToMasterFlag == true))
                        {
                            if (roomStatus[usingRoomNumber - 1] == 2)
                            {
                                PhotonNetwork.JoinRoom("ROOM-" + usingRoomNumber);
                            }
                            else if (roomStatus[usingRoomNumber - 1] == 1)
                            {
                                RoomOptions roomOptions = new RoomOptions();
                                roomOptions.MaxPlayers = 2;
                                roomOptions.IsVisible = true;
                                PhotonNetwork.CreateRoom("ROOM-" + usingRoomNumber, roomOptions, null);
                            }
                        }
                        else
                        {
                            // Reached when Photon already reports being in a room, or when no
                            // master-server connection has been recorded yet. The role comes from
                            // master-client status, and the player is marked as in a room.
                            if (PhotonNetwork.isMasterClient == true)
                            {
                                Globals.g_ServerFlag = true;
                            }
                            else
                            {
                                Globals.g_ServerFlag = false;
                            }
                            photonInRoomFlag = true;
                        }                       
                    }
                    else
                    {
                        // A client resends CONNECT_REQUEST on every probe until the response sets
                        // g_NetworkConnectedFlag, which stops FixedUpdate from probing.
                        if (Globals.g_ServerFlag == false)
                        {
                            SendConnectRequestMsgToServer();
                        }
                    }
                }
            }
        }       
    }
       
    public void closeNetwork()
    {
        if (photonUseFlag == true)
        {
            if (PhotonNetwork.isMasterClient == true)
            {
                PhotonNetwork.Disconnect();
            }
            else
            {
                PhotonNetwork.Disconnect();
            }
        }
        // The HUD object is destroyed and the title scene loaded after the disconnect.
        Destroy(gameObject);
        SceneManager.LoadScene("Title");
    }

    void multiDebugLog(string log)
    {
        // Debug output goes to the lobby text in Multi, or to the GameManager log in Play; other
        // scenes drop it.
        if (Globals.debugLogFlag == true)
        {
            if (SceneManager.GetActiveScene().name == "Multi")
            {
                if (multiDebugText != null)
                {
                    multiDebugText.text += '\n';
                    multiDebugText.text += log;
                }
            }
            else if (SceneManager.GetActiveScene().name == "Play")
            {
                // Finds the GameManager by object name, so an object called "GameManager" with
                // that component must exist in Play.
                GameObject.Find("GameManager").GetComponent<GameManager>().playDebugLog(log);
            }
        }
    }

    public void SendConnectRequestMsgToServer()
    {
        if (photonUseFlag == true && PhotonNetwork.connected == true)
        {
            if (PhotonNetwork.isMasterClient == false)
            {
                // Only a client sends this, and only to the master client, which answers in
                // ReceiveMessageRPC.
                myPhotonView.RPC("ReceiveMessageRPC", PhotonTargets.MasterClient, "MSG:CONNECT_REQUEST");
            }
        }
        multiDebugLog("SendConnectRequestMsgToServer");
    }

    public void SendConnectResponseMsgToClient()
    {
        if (photonUseFlag == true && PhotonNetwork.connected == true)
        {
            if (PhotonNetwork.isMasterClient == true)
            {
                // The master client's reply to CONNECT_REQUEST; receiving it is what marks the
                // client as connected.
                myPhotonView.RPC("ReceiveMessageRPC", PhotonTargets.Others, "MSG:CONNECT_RESPONSE");
            }
        }        
        multiDebugLog("SendConnectResponseMsgToClient");
    }

    public void SendPlayerInfoMsg(string playerName, List<DinoInfo> dinoList)
    {
        if (photonUseFlag == true && PhotonNetwork.connected == true)
        {  
            // The message looks like
            // "MSG:PLAYER_INFO:PLAYERNAME_P1:WIN_3:LOSE_1:DINOINFO_2_0_100_5_10_4:", with one
            // DINOINFO field per dino. The receiver splits on ':', so a colon inside the name
            // would break the fields.
            string msg = "MSG:PLAYER_INFO:" + "PLAYERNAME_" + playerName + ":" + "WIN_" + Globals.myWinCount + ":" + "LOSE_" + Globals.myLoseCount + ":";
            foreach (DinoInfo data in dinoList)
            {
                string plainMsg = "DINOINFO_" + data.dinoClass + '_' + data.dinoIndex + '_' + data.dinoHp + '_' + data.dinoPos + '_' + data.attackValue + '_' + data.magicValue + ':';
                msg += plainMsg;
            }
            // The server side sends to everyone else, and a client sends to the master client;
            // g_ServerFlag is set when the room is entered.
            if (Globals.g_ServerFlag == true)
            { 
                myPhotonView.RPC("ReceiveMessageRPC", PhotonTargets.Others, msg);
            }
            else
            {
                myPhotonView.RPC("ReceiveMessageRPC", PhotonTargets.MasterClient, msg);
            }
        }
        multiDebugLog("SendPlayerInfoMsg");
    }

    public void SendStartTurnMsgToClient()
    {
        if (photonUseFlag == true && PhotonNetwork.connected == true)
        {            
            if (PhotonNetwork.isMasterClient == true)
            {                
                // Hands the turn from the master client to the client; the receiver sets its own
                // turn flags.
                myPhotonView.RPC("ReceiveMessageRPC", PhotonTargets.Others, "MSG:START_TURN");
            }
        }
        multiDebugLog("SendStartTurnMsgToClient");
    }

    public void SendEndTurnMsgToServer()
    {        
        if (photonUseFlag == true && PhotonNetwork.connected == true)
        {  
            if (PhotonNetwork.isMasterClient == false)
            {
                // Hands the turn back from the client to the master client, completing the turn
                // exchange with START_TURN.
                myPhotonView.RPC("ReceiveMessageRPC", PhotonTargets.MasterClient, "MSG:END_TURN");
            }
        }
        multiDebugLog("SendEndTurnMsgToServer");
    }

    public void SendEndGameMsg(int winIntFlag)
    {

        if (photonUseFlag == true)
        {
            string msg = "MSG:END_GAME:";
            // For example, winIntFlag 1 gives "MSG:END_GAME:1", and the receiver reads field index
            // 2 as the result.
            msg += winIntFlag;
            if (PhotonNetwork.connected == true && PhotonNetwork.isMasterClient == true)
            {
                myPhotonView.RPC("ReceiveMessageRPC", PhotonTargets.Others, msg);
            }
            else
            {
                myPhotonView.RPC("ReceiveMessageRPC", PhotonTargets.MasterClient, msg);
            }
        }

        multiDebugLog("SendEndGameMsg");
    }

    public void SendHeartBeatMsg()
    {
        if (photonUseFlag == true)
        {
            // Each heartbeat received only increments Globals.g_heartBeatCounter on the other
            // side.
            string msg = "MSG:HEARTBEAT";
            if (PhotonNetwork.connected == true)
            {
                if (Globals.g_ServerFlag == true)
                {
                    myPhotonView.RPC("ReceiveMessageRPC", PhotonTargets.Others, msg);
                }
                else
                {
                    myPhotonView.RPC("ReceiveMessageRPC", PhotonTargets.MasterClient, msg);
                }
            }
        }
        multiDebugLog("SendHeartBeatMsg");
    }

    public void SendPlayContentMsg(int method, int fromDino, int toDino, int cost, int type)
    {
        if (photonUseFlag == true && PhotonNetwork.connected == true)
        {
            // Fields are method, source dino, target dino, cost and type. The receiver parses only
            // the first three, at token indices 2–4.
            string msg = "MSG:PLAY_CONTENT:" + method + ':' + fromDino + ':' + toDino + ':' + cost + ":" + type;
            if (Globals.g_ServerFlag == true)
            {
                myPhotonView.RPC("ReceiveMessageRPC", PhotonTargets.Others, msg);
            }
            else
            {
                myPhotonView.RPC("ReceiveMessageRPC", PhotonTargets.MasterClient, msg);
            }
        }
        multiDebugLog("[SendPlayContent] method:" + method + ", cost:" + cost + ", type:" + type);
    }

    public void SendPlayContentAckMsg(int method, int fromDino, int toDino, int type)
    {
        if (photonUseFlag == true && PhotonNetwork.connected == true)
        {
            // An echo of a received action. Its receiver runs the same GameManager callback, so
            // the original sender applies the action once it is acknowledged.
            string msg = "MSG:PLAY_CONT_ACK:" + method + ':' + fromDino + ':' + toDino + ":" + type;
            if (Globals.g_ServerFlag == true)
            {
                myPhotonView.RPC("ReceiveMessageRPC", PhotonTargets.Others, msg);
            }
            else
            {
                myPhotonView.RPC("ReceiveMessageRPC", PhotonTargets.MasterClient, msg);
            }
        }
        multiDebugLog("[SendPlayContentAck] method:" + method + ", type:" + type);
    }

    private static bool tryParseInts(string[] fields, int first, int[] values)
    {
        // For example, fields ["MSG","END_GAME","1"] with first 2 and one value needs 3 fields and
        // parses "1". A short array or any non-integer returns false, and values may then be
        // partly filled.
        if (fields.Length < first + values.Length)
        {
            return false;
        }
        for (int i = 0; i < values.Length; i++)
        {
            if (!int.TryParse(fields[first + i], out values[i]))
            {
                return false;
            }
        }
        return true;
    }
    
    /// <summary>
    /// PunRPC lets Photon call this method by name on the matching PhotonView of the remote player.
    /// </summary>
    [PunRPC]
    private void ReceiveMessageRPC(string msg)
    {
        // Messages that arrive while disconnected are dropped.
        if (photonUseFlag == true && PhotonNetwork.connected == true)
        {
            multiDebugLog("[ReceiveMessageRPC] msg : " + msg);          
            // Prefixes are checked in order with StartsWith. "MSG:PLAY_CONT_ACK" doesn't start
            // with "MSG:PLAY_CONTENT", so the two are kept apart.
            if (msg.StartsWith("MSG:CONNECT_REQUEST"))
            {
                if (PhotonNetwork.isMasterClient == true)
                {
                    // The master client marks itself connected and replies, so both players reach
                    // the Manage scene.
                    Globals.g_NetworkConnectedFlag = true;
                    SendConnectResponseMsgToClient();
                }
            }
            else if (msg.StartsWith("MSG:CONNECT_RESPONSE"))
            {
                if (PhotonNetwork.isMasterClient == false)
                {
                    Globals.g_NetworkConnectedFlag = true;
                }
            }
            else if (msg.StartsWith("MSG:PLAYER_INFO"))
            {
                // Splitting on ':' leaves an empty last token because of the trailing colon; it
                // matches no prefix and is ignored.
                string[] tokens = msg.Split(':');
                for (int ie = 0; ie < tokens.Length; ie++)
                {
                    if (tokens[ie].StartsWith("PLAYERNAME"))
                    {
                        // Splits only at the first '_', so underscores inside the player name are
                        // kept.
                        string[] tmp = tokens[ie].Split(new char[] { '_' }, 2);
                        if (tmp.Length > 1)
                        {
                            Globals.opPlayerName = tmp[1];
                        }
                    }
                    else if (tokens[ie].StartsWith("WIN"))
                    {
                        // For example, "WIN_3" becomes ["WIN","3"], and index 1 is parsed into the
                        // opponent's win count.
                        string[] tmp = tokens[ie].Split('_');
                        int[] values = new int[1];
                        if (tryParseInts(tmp, 1, values))
                        {
                            Globals.opWinCount = values[0];
                        }
                    }
                    else if (tokens[ie].StartsWith("LOSE"))
                    {
                        string[] tmp = tokens[ie].Split('_');
                        int[] values = new int[1];
                        if (tryParseInts(tmp, 1, values))
                        {
                            Globals.opLoseCount = values[0];
                        }
                    }
                    if (tokens[ie].StartsWith("DINOINFO"))
                    {
                        string[] strSplits = tokens[ie].Split('_');
                        int[] values = new int[6];
                        // A DINOINFO token needs a prefix plus six integer fields; an entry that
                        // doesn't parse is skipped rather than ending the message.
                        if (!tryParseInts(strSplits, 1, values))
                        {
                            continue;
                        }
                        DinoInfo tmpData = new DinoInfo();
                        tmpData.dinoClass = values[0];
                        tmpData.dinoIndex = values[1];
                        tmpData.dinoHp = values[2];
                        tmpData.dinoPos = values[3];
                        tmpData.attackValue = values[4];
                        tmpData.magicValue = values[5];
                        // Marked as the opponent's dino and appended to the shared list, which
                        // Update counts toward the 6 it needs before starting Play.
                        tmpData.myDinoFlag = false;
                        Globals.playerDinoList.Add(tmpData);
                    }
                }
                // Runs after all fields are applied, so GameManager sees the opponent's name,
                // record and dinos together.
                GameObject.Find("GameManager").GetComponent<GameManager>().updatePlayerInfo();
            }
            else if (msg.StartsWith("MSG:START_TURN"))
            {
                if (PhotonNetwork.isMasterClient == false)
                {
                    // The client takes its turn after the master client's START_TURN.
                    Globals.g_MyTurnFlag = true;
                    Globals.g_PlayState = PlayStateEnum.START_STATE;
                    Globals.g_PlayOnFlag = true;
                }
            }
            else if (msg.StartsWith("MSG:END_TURN"))
            {
                if (PhotonNetwork.isMasterClient == true)
                {
                    // The master client takes its turn after the client's END_TURN.
                    Globals.g_MyTurnFlag = true;
                    Globals.g_PlayState = PlayStateEnum.START_STATE;
                    Globals.g_PlayOnFlag = true;
                }
            }
            else if (msg.StartsWith("MSG:PLAY_CONTENT"))
            {
                string[] tokens = msg.Split(':');
                int[] values = new int[3];
                // Fields 0 and 1 are "MSG" and "PLAY_CONTENT", so method, source and target are
                // read from indices 2–4. A malformed message is dropped without an ack.
                if (!tryParseInts(tokens, 2, values))
                {
                    return;
                }
                int method = values[0];
                int fromDino = values[1];
                int toDino = values[2];                                
                if (method == (int)DinoMethodEnum.ATTACK)
                {
                    GameObject.Find("GameManager").GetComponent<GameManager>().attackMessageCallback.Invoke(fromDino, toDino);
                }
                if (method == (int)DinoMethodEnum.MOVE)
                {
                    GameObject.Find("GameManager").GetComponent<GameManager>().moveMessageCallback.Invoke(fromDino, toDino);
                }
                if (method == (int)DinoMethodEnum.MAGIC)
                {
                    GameObject.Find("GameManager").GetComponent<GameManager>().magicMessageCallback.Invoke(fromDino, toDino);
                }
                // Acknowledges with type 0, and the sender's ACK handler then runs the same action
                // on its side.
                SendPlayContentAckMsg(method, fromDino, toDino, 0);
            }
            else if (msg.StartsWith("MSG:PLAY_CONT_ACK"))
            {
                string[] tokens = msg.Split(':');
                int[] values = new int[3];
                if (!tryParseInts(tokens, 2, values))
                {
                    return;
                }
                int method = values[0];
                int fromDino = values[1];
                int toDino = values[2];               
                if (method == (int)DinoMethodEnum.ATTACK)
                {
                    GameObject.Find("GameManager").GetComponent<GameManager>().attackMessageCallback.Invoke(fromDino, toDino);
                }
                if (method == (int)DinoMethodEnum.MOVE)
                {
                    GameObject.Find("GameManager").GetComponent<GameManager>().moveMessageCallback.Invoke(fromDino, toDino);
                }
                if (method == (int)DinoMethodEnum.MAGIC)
                {
                    GameObject.Find("GameManager").GetComponent<GameManager>().magicMessageCallback.Invoke(fromDino, toDino);
                }
            }
            else if (msg.StartsWith("MSG:END_GAME"))
            {
                // Play stops before parsing, so even an END_GAME whose result can't be read still
                // halts the game.
                Globals.g_PlayOnFlag = false;
                string[] tokens = msg.Split(':');
                int[] values = new int[1];
                if (!tryParseInts(tokens, 2, values))
                {
                    return;
                }
                int winFlag = values[0];
                // The result is processed before the end-of-game popup opens, both with the same
                // flag.
                GameObject.Find("GameManager").GetComponent<GameManager>().processEndGameResult(winFlag);
                GameObject.Find("GameManager").GetComponent<GameManager>().openGameEndPopup(winFlag);                
            }
            else if (msg.StartsWith("MSG:HEARTBEAT"))
            {
                Globals.g_heartBeatCounter++;
            }
        }
    }
}
