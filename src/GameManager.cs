using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// The three delegate types share one signature: a source and a destination board position,
    /// both 1-based.
    /// </summary>
    public delegate void AttackMessageCallback(int fromPos, int toPos);  // delegate for Message
    public delegate void MoveMessageCallback(int fromPos, int toPos);  // delegate for Message
    public delegate void MagicMessageCallback(int fromPos, int toPos);  // delegate for Message

    /// <summary>
    /// Start sets these to attackPostProcessing, movePostProcessing and magicPostProcessing, so
    /// invoking one runs the local animation for an action without sending any network message.
    /// </summary>
    public AttackMessageCallback attackMessageCallback;
    public MoveMessageCallback moveMessageCallback;
    public MagicMessageCallback magicMessageCallback;
    public Camera mainCamera;
    public GameObject playGround;
    /// <summary>
    /// Indexed by a piece's dinoIndex minus one, so dinoIndex 1 uses the first prefab.
    /// </summary>
    public GameObject[] DinoPrefabs;
    public GameObject attackCursorPrefab;
    public GameObject moveCursorPrefab;
    public GameObject magicCursorPrefab;
    public GameObject LighteningPrefab;
    public GameObject FireWorkPrefab;
    public GameObject RockFallPrefab;

    /// <summary>
    /// Board state keyed by 1-based position. Each entry's dinoPos must equal its key, which
    /// finishDinoMove keeps true by removing and re-adding on a move. A piece leaves the dictionary
    /// when its HP bar reports 0, and checkGameEnd counts what remains.
    /// </summary>
    public Dictionary<int, DinoInfo> RunningDinos = new Dictionary<int, DinoInfo>();
    private GameObject networkManager;

    public Canvas playUI;
    public Canvas compassUI;
    public Canvas popUpUI;

    public Text playDebugText;
    public Text clockText;
    public Text stoneCountText;
    public Text myPlayerInfoText;
    public Text opPlayerInfoText;

    public Image arrowImage;
    public RawImage leftDinoImage;
    public RawImage rightDinoImage;
    public Button passButton;
    public Button[] pathButtons;
    public Button compassButton;
    public Text invtStoneCountText;

    public AudioClip pointSound;
    public AudioClip mainTrexRoar;
    public AudioClip rockFallSound;
    public AudioClip lightSound;
    public AudioClip fireSound;

    /// <summary>
    /// Advances once per FixedUpdate during the player's START_STATE and is never reset, so it only
    /// drives the modulo-60 clock tick.
    /// </summary>
    private int fixedUpdateCounter;
    /// <summary>
    /// Counts fixed steps during multiplayer play for the room check every 300 steps.
    /// </summary>
    private int heartBeatCheckCounter;
    /// <summary>
    /// Clock ticks elapsed this turn, shown in clockText; reset to zero on every fixed step in
    /// which it is not the player's turn.
    /// </summary>
    private int myTurnCounter;

    /// <summary>
    /// Stones in the inventory: set to 60 by playOnInit, one spent per stone placed on an empty
    /// path button, one returned when a button goes back to type 0 or the turn ends automatically,
    /// and 3 added by a pass.
    /// </summary>
    private int playerStoneCount;

    /// <summary>
    /// Indexed by stone type, so pathImages[0] is the picture of an empty path button.
    /// </summary>
    private Sprite[] pathImages;
    /// <summary>
    /// Stone type currently set on each path button; type 0 means no stone and costs nothing, and
    /// openCompassUI resets every button to it.
    /// </summary>
    private int[] pathButtonImageCounter;

    /// <summary>
    /// Portraits indexed by dinoIndex minus one, read by updateDinoImages.
    /// </summary>
    private Sprite[] leftDinoImages;
    private Sprite[] rightDinoImages;

    /// <summary>
    /// Set by the first cursor touch of a turn and cleared only in endTurnProcess, so one set of
    /// cursors can start at most one action.
    /// </summary>
    private bool cursorTouchedFlag;

    void Start()
    {
        // delegate init
        attackMessageCallback = new AttackMessageCallback(attackPostProcessing);
        moveMessageCallback = new MoveMessageCallback(movePostProcessing);
        magicMessageCallback = new MagicMessageCallback(magicPostProcessing);

        // 기본 변수 init
        pathButtonImageCounter = new int[Globals.MAX_PATH_BUTTON_COUNT];

        // stone image
        pathImages = Resources.LoadAll<Sprite>("path_image");

        // updateDinoImages indexes both portrait arrays by dinoIndex minus one.
        leftDinoImages = Resources.LoadAll<Sprite>("dino_left_image");
        rightDinoImages = Resources.LoadAll<Sprite>("dino_right_image");


        // Looked up once by name; every network send later goes through its
        // NetworkManagerHUD_Custom component.
        networkManager = GameObject.Find("NetworkManager");

        if (Globals.g_UseAdmobFlag)
        {
            Globals.bannerView.Show();
        }

        // initGlobalVariables resets the turn state kept in the static Globals fields, which
        // survive scene loads, and clears RunningDinos before the creation coroutine fills it.
        setEnvironmentStartPosition();
        initGlobalVariables();

        playUI.enabled = true;
        compassUI.enabled = false;
        popUpUI.enabled = false;

        // The creation coroutines span several frames; playOnInit inside them forces g_PlayOnFlag
        // to false, and play only begins when a first turn is handed out.
        if (Globals.g_MultiModeFlag)
        {
            StartCoroutine(createMultiPlayModeDinos());
        }
        else
        {
            StartCoroutine(createSinglePlayModeDinos());
        }

        updatePlayerInfo();
    }

    /// <summary>
    /// Escape, which Unity also reports for the Android back button, opens the quit confirmation
    /// unless a popup is already open.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            openPlayOnExitPopup();
        }
    }

    void FixedUpdate()
    {
        // Nothing here runs until g_PlayOnFlag is set, and everything stops once checkGameEnd, the
        // room check or a surrender clears it.
        if (Globals.g_PlayOnFlag)
        {
            if (Globals.g_MyTurnFlag)
            {
                // The clock only runs in START_STATE; compassButtonFunction switches to
                // PROCESS_PATH_STATE and cursors to PRE_ACTION_STATE, so the clock stops while an
                // action is chosen and resolved.
                if (Globals.g_PlayState == PlayStateEnum.START_STATE)
                {
                    // Opening only when both canvases are hidden makes this run once per turn and
                    // keeps the compass from appearing over the quit or game-end popup.
                    if (!compassUI.enabled && !popUpUI.enabled)
                    {
                        openCompassUI();
                    }

                    fixedUpdateCounter++;

                    // One clock tick per 60 fixed steps. Because fixedUpdateCounter keeps counting
                    // across turns, the first tick of a turn can come after fewer than 60 steps.
                    if (fixedUpdateCounter % 60 == 0)
                    {
                        myTurnCounter++;

                        clockText.text = myTurnCounter.ToString();

                        // The equality test makes the automatic end fire once: endTurnProcess
                        // clears g_MyTurnFlag before its first yield, and the next step resets
                        // myTurnCounter. Passing true refunds the stones already placed on path
                        // buttons.
                        if (myTurnCounter == Globals.MAX_TURN_TIMER_COUNT)
                        {
                            StartCoroutine(endTurnProcess(true));
                        }
                    }
                }
            }
            else
            {
                myTurnCounter = 0;
            }

            // heartbeat 체크
            if (Globals.g_MultiModeFlag)
            {
                heartBeatCheckCounter++;

                // Every 300 fixed steps the room is checked; any player count other than two ends
                // the match as a draw.
                if (heartBeatCheckCounter % 300 == 0)
                {
                    StartCoroutine(checkPhotonRoomPlayerCount());
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds both name-and-record labels from Globals; in single mode the opponent line shows a
    /// fixed name instead of opPlayerName.
    /// </summary>
    public void updatePlayerInfo()
    {
        myPlayerInfoText.text = Globals.myPlayerName + "\n " + Globals.myWinCount + "  |  " + Globals.myLoseCount;

        // opponent info
        if (Globals.g_MultiModeFlag)
        {
            opPlayerInfoText.text = Globals.opPlayerName + "\n";
        }
        else
        {
            opPlayerInfoText.text = "ANDROID" + "\n";
        }
        opPlayerInfoText.text += Globals.opWinCount + "  |  " + Globals.opLoseCount;
    }

    /// <summary>
    /// Prepares the player's turn: clock text back to zero, arrow animation stopped at 0 degrees,
    /// and every path button enabled and cleared to type 0. Clearing the counters returns no
    /// stones; stones from the last turn were either used by its action or already refunded by
    /// endTurnProcess(true).
    /// </summary>
    private void openCompassUI()
    {
        clockText.text = "0";

        compassUI.enabled = true;

        arrowImage.GetComponent<Animator>().enabled = false;
        arrowImage.rectTransform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));

        for (int i = 0; i < Globals.MAX_PATH_BUTTON_COUNT; i++)
        {
            pathButtonImageCounter[i] = 0;
        }

        compassButton.interactable = true;
        passButton.interactable = true;

        // need to reset path number, need to show animation
        foreach (Button pathButton in pathButtons)
        {
            pathButton.interactable = true;

            pathButton.GetComponent<Image>().sprite = pathImages[0];

            // endTurnProcess and compassRotateProcessing set MoveOutFlag back to false before the
            // compass canvas is hidden.
            pathButton.GetComponent<Animator>().SetBool("MoveOutFlag", true);
        }
    }

    /// <summary>
    /// Hands the turn over the network: the server tells the client its turn starts, the client
    /// tells the server its turn ended. The local g_MyTurnFlag has already been cleared by
    /// endTurnProcess.
    /// </summary>
    private IEnumerator SendEndTurnMessage()
    {
        if (Globals.g_ServerFlag)
        {
            networkManager.GetComponent<NetworkManagerHUD_Custom>().SendStartTurnMsgToClient();
        }
        else
        {
            networkManager.GetComponent<NetworkManagerHUD_Custom>().SendEndTurnMsgToServer();
        }

        yield return null;
    }

    /// <summary>
    /// g_MyTurnFlag starts false so FixedUpdate stays idle until a creation coroutine hands out the
    /// first turn.
    /// </summary>
    private void initGlobalVariables()
    {
        Globals.g_PlayState = PlayStateEnum.START_STATE;
        Globals.g_MyTurnFlag = false;
        Globals.g_heartBeatCounter = 0;

        RunningDinos.Clear();
    }

    /// <summary>
    /// Always writes to the Unity console; the on-screen text grows only while Globals.debugLogFlag
    /// is set and is never trimmed.
    /// </summary>
    public void playDebugLog(string log)
    {
        if (Globals.debugLogFlag)
        {
            playDebugText.text += "\n" + log;
        }

        Debug.Log(log);
    }

    /// <summary>
    /// Fixed world placements for the board and camera. On a multiplayer client the camera is then
    /// turned 180 degrees about the board's position around the world Y axis, so the client views
    /// the board from the opposite side; getDestPosIndexWithPathNumber keeps a separate table for
    /// that view.
    /// </summary>
    private void setEnvironmentStartPosition()
    {
        playGround.transform.position = new Vector3(-2.8f, -2.3f, -13.160f);
        playGround.transform.rotation = Quaternion.Euler(new Vector3(-90, 0, 180));

        mainCamera.transform.position = new Vector3(101f, 157f, -12.3f);
        mainCamera.transform.rotation = Quaternion.Euler(new Vector3(118.6f, 90f, 180f));

        if (Globals.g_MultiModeFlag)
        {
            if (!Globals.g_ServerFlag)
            {
                // client라면, 플레이 그라운드를 180도 회전한 벡터에서  돌도록.
                mainCamera.transform.RotateAround(playGround.transform.position, Vector3.up, 180);
            }
        }
    }

    /// <summary>
    /// Ends whichever turn is running. On the player's turn it locks the controls, refunds placed
    /// stones when autoFlag is set, removes every cursor, hides the compass and hands over the
    /// turn. Otherwise, after the computer or the opponent acted, it only waits 3 seconds and, in
    /// single mode, gives the turn back to the player.
    /// </summary>
    IEnumerator endTurnProcess(bool autoFlag)
    {
        if (Globals.g_MyTurnFlag)
        {
            // Cleared before the first yield, so FixedUpdate stops the clock and does not reopen
            // the compass while this coroutine waits.
            Globals.g_MyTurnFlag = false;
            foreach (Button pathButton in pathButtons)
            {
                pathButton.interactable = false;
            }
            passButton.interactable = false;
            compassButton.interactable = false;

            // 전광판의 재료를 auto로 사용하여 턴을 넘길경우 인벤토리로 돌려줌
            if (autoFlag)
            {
                // Automatic end (timer or pass): each button with a non-zero type returns one
                // stone. Example: types {2, 0, 1, 0, ...} return 2. After a finished action this
                // method is called with false, so the stones spent on that turn stay used.
                int usedCount = 0;
                for (int i = 0; i < Globals.MAX_PATH_BUTTON_COUNT; i++)
                {
                    if (pathButtonImageCounter[i] != 0)
                    {
                        usedCount++;
                    }
                }
                playerStoneCount += usedCount;
                updateInventoryCount();
            }

            // cursor destroy
            GameObject cursorParent = GameObject.Find("GroundCursors");
            // Every child of GroundCursors is destroyed, including cursors left untouched when the
            // turn ended by timer; Destroy takes effect at the end of the frame.
            foreach (Transform child in cursorParent.transform)
            {
                GameObject.Destroy(child.gameObject);
            }

            // This is the only place cursorTouchedFlag is cleared, which reopens cursor touches
            // for the next turn.
            if (cursorTouchedFlag)
            {
                cursorTouchedFlag = false;
            }

            // The compass is still showing when the turn ends by timer or pass; the 0.5 second
            // wait lets the button animation run before the canvas is hidden. After an action
            // compassRotateProcessing has already hidden it.
            if (compassUI.enabled)
            {
                for (int i = 0; i < Globals.MAX_PATH_BUTTON_COUNT; i++)
                {
                    pathButtons[i].GetComponent<Animator>().SetBool("MoveOutFlag", false);
                }

                yield return new WaitForSeconds(0.5f);

                compassUI.enabled = false;
            }

            Globals.g_PlayState = PlayStateEnum.START_STATE;

            // In single mode the computer acts at once. When it finds nothing to do, ComDinoAction
            // calls endTurnProcess(false) itself, which, with g_MyTurnFlag now false, takes the
            // else branch below.
            if (Globals.g_MultiModeFlag)
            {
                StartCoroutine(SendEndTurnMessage());
            }
            else
            {
                StartCoroutine(ComDinoAction());
            }
        }
        else
        {
            // Pause after the other side's turn before control returns; in multiplayer the turn is
            // not given back here.
            yield return new WaitForSeconds(3.0f);

            if (!Globals.g_MultiModeFlag)
            {
                Globals.g_MyTurnFlag = true;
                Globals.g_PlayState = PlayStateEnum.START_STATE;
            }
        }

        yield return null;
    }

    // the computer's turn: from the position after the one that acted last, the first computer
    // piece next to a player's piece attacks it, else the first that can advance moves
    IEnumerator ComDinoAction()
    {
        List<int> posList = new List<int>();
        getPosListAll(posList);

        // Round-robin start: IndexOf gives the list index of the position that acted last, and
        // scanning begins one after it. Example with positions 1 to 11 and last actor 4: index 3 +
        // 1 = 4, so the scan starts at position 5 and wraps through 11, 1, 2, 3 and 4. A value not
        // in the list gives IndexOf -1, so the scan starts at position 1.
        int firstIndex = posList.IndexOf(Globals.g_ComActionDinoIndex) + 1;

        // pass 0 attacks, pass 1 moves
        for (int pass = 0; pass < 2 && Globals.g_PlayOnFlag; pass++)
        {
            for (int i = 0; i < posList.Count; i++)
            {
                int fromPos = posList[(firstIndex + i) % posList.Count];

                if (RunningDinos.ContainsKey(fromPos) && !RunningDinos[fromPos].myDinoFlag)
                {
                    int toPos = (pass == 0) ? getAttackPosForCOM(fromPos) : getMovePosForCOM(fromPos);

                    // Both finders return 0 when nothing fits, and 0 is never a board position.
                    if (toPos > 0)
                    {
                        Globals.g_ComActionDinoIndex = fromPos;

                        if (pass == 0)
                        {
                            StartCoroutine(attackPreProcessing(fromPos, toPos));
                        }
                        else
                        {
                            StartCoroutine(movePreProcessing(fromPos, toPos));
                        }

                        // Only one piece acts per computer turn; yield break skips the
                        // endTurnProcess call below, so the turn is not ended here.
                        yield break;
                    }
                }
            }
        }

        // no piece can act, or the game is over
        StartCoroutine(endTurnProcess(false));

        yield return null;
    }

    /// <summary>
    /// Skips the computer's turn by calling endTurnProcess(false) straight away.
    /// </summary>
    IEnumerator TestComDinoAction()
    {
        StartCoroutine(endTurnProcess(false));
        yield return null;
    }

    /// <summary>
    /// Counts surviving pieces per side; the match ends when either count equals
    /// Globals.GAME_END_DINO_COUNT. winIntFlag is 1 when the opponent reached it and -1 when the
    /// player did; if both reach it together the opponent test runs last and the result is 1. The
    /// flag is from the server's or single player's side, so on a client it means the reverse.
    /// </summary>
    public void checkGameEnd()
    {
        int myCount = 0;
        int opCount = 0;

        foreach (DinoInfo di in RunningDinos.Values)
        {
            if (di.myDinoFlag)
            {
                myCount++;
            }
            else
            {
                opCount++;
            }
        }

        Debug.Log("[checkGameEnd] myDino(" + myCount + ") oppoDino(" + opCount + ")");

        if (myCount == Globals.GAME_END_DINO_COUNT || opCount == Globals.GAME_END_DINO_COUNT)
        {
            int winIntFlag = -1;

            if (opCount == Globals.GAME_END_DINO_COUNT)
            {
                winIntFlag = 1;
            }

            // Cleared before reporting so FixedUpdate, ComDinoAction and the room check stop at
            // once.
            Globals.g_PlayOnFlag = false;

            if (Globals.g_MultiModeFlag)
            {
                networkManager.GetComponent<NetworkManagerHUD_Custom>().SendEndGameMsg(winIntFlag);
            }

            processEndGameResult(winIntFlag);
            openGameEndPopup(winIntFlag);
        }
    }

    /// <summary>
    /// Room check started from FixedUpdate: any count other than two players ends the match as a
    /// draw (flag 0), which changes no win or loss count.
    /// </summary>
    IEnumerator checkPhotonRoomPlayerCount()
    {
        int realCount = networkManager.GetComponent<NetworkManagerHUD_Custom>().getRoomPlayerCount();

        if (realCount != 2)
        {
            // heartbeat에 error발생할 경우 무승부로 종료
            Globals.g_PlayOnFlag = false;

            processEndGameResult(0);
            openGameEndPopup(0);
        }

        yield return null;
    }

    /// <summary>
    /// Applies a result flag stated from the server's or single player's side: 1 means that side
    /// won, -1 that it lost, 0 a draw. On a client the meaning flips, so flag -1 adds one to
    /// myWinCount and to opLoseCount. Only the local player's wins and losses are saved; the
    /// opponent counts live only in Globals.
    /// </summary>
    public void processEndGameResult(int winIntFlag)
    {
        if (winIntFlag == 1)
        {
            // 내승리
            if (Globals.g_MultiModeFlag)
            {
                if (Globals.g_ServerFlag)
                {
                    Globals.myWinCount++;
                    Globals.opLoseCount++;
                }
                else
                {
                    Globals.myLoseCount++;
                    Globals.opWinCount++;
                }
            }
            else
            {
                Globals.myWinCount++;
                Globals.opLoseCount++;
            }
        }
        else if (winIntFlag == 0)
        {
        	// 무승부
        }
        else if (winIntFlag == -1)
        {
            // 내가짐
            if (Globals.g_MultiModeFlag)
            {
                if (Globals.g_ServerFlag)
                {
                    Globals.myLoseCount++;
                    Globals.opWinCount++;
                }
                else
                {
                    Globals.myWinCount++;
                    Globals.opLoseCount++;
                }
            }
            else
            {
                Globals.myLoseCount++;
                Globals.opWinCount++;
            }
        }

        // Saved even for a draw, when the values are unchanged.
        SaveInfo.saveWinCount(Globals.myWinCount);
        SaveInfo.saveLoseCount(Globals.myLoseCount);

        updatePlayerInfo();
    }

    /// <summary>
    /// A pass gives 3 stones plus, through endTurnProcess(true), one back for every stone placed
    /// this turn. Example: 7 stones, 2 placed leaves 5; the pass makes it 8, and the refund 10.
    /// </summary>
    public void passButtonFunc()
    {
        // inventory call, update count value
        playerStoneCount += 3;
        updateInventoryCount();

        stoneCountText.GetComponent<ManaCount>().AddEffect(3);

        StartCoroutine(endTurnProcess(true));
    }

    public void surrenderButtonFunc()
    {
        openPlayOnExitPopup();
    }

    /// <summary>
    /// Builds every piece listed in Globals.playerDinoList, then after 5 seconds gives the first
    /// turn to the player, so the computer never moves first in single mode.
    /// </summary>
    private IEnumerator createSinglePlayModeDinos()
    {
        if (Globals.playerDinoList != null && Globals.playerDinoList.Count > 0)
        {
            foreach (DinoInfo dinoInfo in Globals.playerDinoList)
            {
                createDinoObject(dinoInfo.myDinoFlag, dinoInfo);
            }

            // HP values and power images are written only after the next fixed update, not in the
            // frame the pieces were instantiated.
            yield return new WaitForFixedUpdate();

            foreach (DinoInfo dinoInfo in RunningDinos.Values)
            {
                dinoInfo.dinoObject.GetComponent<HPBar>().setHPBarValue(dinoInfo.dinoHp);
                dinoInfo.dinoObject.GetComponent<HPBar>().setPowerImage(dinoInfo.dinoIndex);
            }
        }

        playOnInit();

        yield return new WaitForSeconds(5.0f);

        Globals.g_MyTurnFlag = true;
        Globals.g_PlayState = PlayStateEnum.START_STATE;
        Globals.g_PlayOnFlag = true;

        yield return null;
    }

    /// <summary>
    /// Builds the pieces as in single mode, but only the server decides who moves first: after 5
    /// seconds it either starts its own turn or sends the start-turn message to the client, and the
    /// client does nothing more here. With an empty list neither playOnInit nor a first turn
    /// happens.
    /// </summary>
    private IEnumerator createMultiPlayModeDinos()
    {
        if (Globals.playerDinoList != null && Globals.playerDinoList.Count > 0)
        {
            foreach (DinoInfo dinoInfo in Globals.playerDinoList)
            {
                createDinoObject(dinoInfo.myDinoFlag, dinoInfo);
            }

            yield return new WaitForFixedUpdate();

            foreach (DinoInfo dinoInfo in RunningDinos.Values)
            {
                dinoInfo.dinoObject.GetComponent<HPBar>().setHPBarValue(dinoInfo.dinoHp);
                dinoInfo.dinoObject.GetComponent<HPBar>().setPowerImage(dinoInfo.dinoIndex);
            }

            playOnInit();

            if (Globals.g_ServerFlag)
            {
                yield return new WaitForSeconds(5.0f);
                if (Globals.g_ServerFirstTurnFlag)
                {
                    Globals.g_MyTurnFlag = true;
                    Globals.g_PlayState = PlayStateEnum.START_STATE;
                    Globals.g_PlayOnFlag = true;
                }
                else
                {
                    networkManager.GetComponent<NetworkManagerHUD_Custom>().SendStartTurnMsgToClient();
                }
            }
        }

        yield return null;
    }

    /// <summary>
    /// Resets the inventory to 60 stones and keeps play paused until the caller hands out the first
    /// turn.
    /// </summary>
    void playOnInit()
    {
        playerStoneCount = 60;

        updateInventoryCount();

        Globals.g_PlayOnFlag = false;
    }

    private void updateInventoryCount()
    {
        invtStoneCountText.text = playerStoneCount.ToString();
    }

    /// <summary>
    /// Creates a piece object named dinoIndex_my or dinoIndex_op under DinoModels; a name already
    /// present is skipped, so a second piece of the same kind on the same side gets no object and
    /// no board entry. The prefab comes from dinoIndex minus one and the world position from
    /// positionArray at dinoPos minus one. Dictionary.Add throws if another piece already holds the
    /// same position.
    /// </summary>
    private void createDinoObject(bool myDinoFlag, DinoInfo dinoInfo)
    {
        string objectName = dinoInfo.dinoIndex + "_" + ((myDinoFlag) ? "my" : "op");

        if (GameObject.Find("DinoModels").transform.Find(objectName) == null)
        {
            GameObject dinoObject = Instantiate(DinoPrefabs[dinoInfo.dinoIndex - 1]);

            dinoObject.name = objectName;
            dinoObject.transform.position = Globals.positionArray[dinoInfo.dinoPos - 1];
            dinoObject.transform.parent = GameObject.Find("DinoModels").transform;

            dinoObject.GetComponent<DinoAction>().setDinoInfo(myDinoFlag, dinoInfo);
            dinoObject.GetComponent<DinoAction>().lookOpponentSide();

            DinoInfo newDinoInfo = dinoInfo;
            newDinoInfo.dinoObject = dinoObject;
            RunningDinos.Add(dinoInfo.dinoPos, newDinoInfo);
        }
    }

    /// <summary>
    /// Adds a DinoInfo under its position; a position already in use keeps its entry and the call
    /// does nothing.
    /// </summary>
    public void addDinoObject(DinoInfo dinoInfo)
    {
        int newKey = dinoInfo.dinoPos;

        if (!RunningDinos.ContainsKey(newKey))
        {
            RunningDinos.Add(newKey, dinoInfo);
        }
    }

    /// <summary>
    /// True only for a position holding one of the player's pieces, which is a target for the
    /// computer.
    /// </summary>
    private bool checkPosAttackableForCOM(int dinoPosIndex)
    {
        if (RunningDinos.ContainsKey(dinoPosIndex))
        {
            if (RunningDinos[dinoPosIndex].myDinoFlag)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Picks a random neighbouring position that holds a player's piece, or 0 if there is none.
    /// Integer Random.Range excludes its upper bound, so Range(1, n + 1) yields 1 to n and the
    /// minus one turns it into a list index: with three targets the draw is 1, 2 or 3 and the index
    /// 0, 1 or 2.
    /// </summary>
    private int getAttackPosForCOM(int dinoPosIndex)
    {
        List<int> tmpNeighborPosList = new List<int>();
        List<int> retPosList = new List<int>();

        getNeighborPosList(dinoPosIndex, tmpNeighborPosList);

        foreach (int tmpPos in tmpNeighborPosList)
        {
            if (checkPosAttackableForCOM(tmpPos))
            {
                retPosList.Add(tmpPos);
            }
        }

        if (retPosList.Count > 0)
        {
            int listSize = retPosList.Count;
            int randomGene = UnityEngine.Random.Range(1, listSize + 1);

            return retPosList[randomGene - 1];
        }

        return 0;
    }

    /// <summary>
    /// Places one attack cursor per candidate at the target's position at height 1, named
    /// Attack_&lt;from&gt;_to_&lt;to&gt;; cursorTouchedFunction parses this name, so it must keep
    /// four underscore-separated parts. Duplicate names are skipped. PRE_ACTION_STATE, which cursor
    /// touches require, is set only when at least one candidate exists.
    /// </summary>
    private void createAttackCursor(List<CompassResultInfo> resultInfoList)
    {
        if (resultInfoList != null && resultInfoList.Count > 0)
        {
            foreach (CompassResultInfo tmpInfo in resultInfoList)
            {
                string objName = "Attack_" + tmpInfo.fromPos + "_to_" + tmpInfo.toPos;

                GameObject cursorParent = GameObject.Find("GroundCursors");
                if (cursorParent.transform.Find(objName) == null)
                {
                    GameObject cursor = Instantiate(attackCursorPrefab);

                    cursor.transform.parent = cursorParent.transform;
                    cursor.name = objName;

                    Vector3 tmpPos = Globals.positionArray[tmpInfo.toPos - 1];
                    tmpPos.y = 1f;
                    cursor.transform.position = tmpPos;
                }
            }

            Globals.g_PlayState = PlayStateEnum.PRE_ACTION_STATE;
        }
    }

    /// <summary>
    /// Starts an attack once both positions are on the board. In multiplayer it only sends the
    /// ATTACK message and animates nothing locally; in single mode it does the same work as
    /// attackPostProcessing.
    /// </summary>
    private IEnumerator attackPreProcessing(int fromPosIndex, int toPosIndex)
    {
        if (fromPosIndex > 0 && fromPosIndex <= Globals.MAX_POSITION_COUNT &&
            toPosIndex > 0 && toPosIndex <= Globals.MAX_POSITION_COUNT)
        {
            updateDinoImages(fromPosIndex, toPosIndex);

            if (Globals.g_MultiModeFlag)
            {
                networkManager.GetComponent<NetworkManagerHUD_Custom>().SendPlayContentMsg((int)PlayContentTypeEnum.ATTACK, fromPosIndex, toPosIndex, 0, 0);
            }
            else
            {
                RunningDinos[fromPosIndex].dinoObject.GetComponent<DinoAction>().attack(fromPosIndex, toPosIndex);

                // play sound in attack start
                AudioSource.PlayClipAtPoint(mainTrexRoar, mainCamera.transform.position);
            }
        }

        // no wait
        yield return null;
    }

    /// <summary>
    /// Target of attackMessageCallback: runs the attack animation and roar without sending
    /// anything, so it never sends a message back over the network.
    /// </summary>
    public void attackPostProcessing(int fromPosIndex, int toPosIndex)
    {
        if (fromPosIndex > 0 && fromPosIndex <= Globals.MAX_POSITION_COUNT &&
                toPosIndex > 0 && toPosIndex <= Globals.MAX_POSITION_COUNT)
        {
            updateDinoImages(fromPosIndex, toPosIndex);

            RunningDinos[fromPosIndex].dinoObject.GetComponent<DinoAction>().attack(fromPosIndex, toPosIndex);

            AudioSource.PlayClipAtPoint(mainTrexRoar, mainCamera.transform.position);
        }
    }

    /// <summary>
    /// Applies an attack. The attacker is first put back on its own position and facing, then the
    /// damage is its attackValue minus half the defender's defenseValue, using integer division:
    /// attack 9 against defense 5 gives 9 - 2 = 7. A defender whose HP bar reports 0 leaves
    /// RunningDinos. Both positions must be in RunningDinos, since they are indexed directly.
    /// </summary>
    public void finishDinoAttack(int fromPosIndex, int toPosIndex)
    {
        GameObject fromGameObject = RunningDinos[fromPosIndex].dinoObject;
        if (fromGameObject != null)
        {
            fromGameObject.transform.position = Globals.positionArray[fromPosIndex - 1];
            fromGameObject.GetComponent<DinoAction>().lookOpponentSide();

            AudioSource.PlayClipAtPoint(pointSound, mainCamera.transform.position);

            // process hp
            int attackValue = Globals.g_DinoSelectInfos[RunningDinos[fromPosIndex].dinoIndex - 1].attackValue;
            int defValue = Globals.g_DinoSelectInfos[RunningDinos[toPosIndex].dinoIndex - 1].defenseValue;

            GameObject toGameObject = RunningDinos[toPosIndex].dinoObject;
            int dinoHpBarResult = toGameObject.GetComponent<HPBar>().minusHPBarValue(attackValue - defValue / 2);

            if (dinoHpBarResult == 0)
            {
                RunningDinos.Remove(toPosIndex);

                // The game end is judged only on the server or in single mode, since
                // checkGameEnd's flag is stated from that side and it sends the end message in
                // multiplayer.
                if ((Globals.g_MultiModeFlag && Globals.g_ServerFlag) || !Globals.g_MultiModeFlag)
                {
                    checkGameEnd();
                }
            }
        }

        // Runs even when the attacker's object is null, so the turn always moves on.
        StartCoroutine(endTurnProcess(false));
    }

    /// <summary>
    /// True only when stoneType is NOUSE and every other button already holds NOUSE, that is, when
    /// this choice would make all buttons NOUSE. pathButtonFunction skips such a choice because
    /// compassRotateProcessing keeps drawing until it lands on a button that is not NOUSE.
    /// </summary>
    private bool checkIfAllNoUseStoneCase(int excludePathIndex, int stoneType)
    {
        int noUseCount = 0;

        if (stoneType != (int)PathButtonTypeEnum.NOUSE)
        {
            return false;
        }

        for (int i = 0; i < Globals.MAX_PATH_BUTTON_COUNT; i++)
        {
            if (i != excludePathIndex)
            {
                if (pathButtonImageCounter[i] == (int)PathButtonTypeEnum.NOUSE)
                {
                    noUseCount++;
                }
            }
        }

        if (noUseCount == (Globals.MAX_PATH_BUTTON_COUNT - 1))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Counts the buttons that would hold a stone if pathIndex took stoneType: the other buttons as
    /// they stand, plus one if stoneType is not 0. Example: two other buttons set and a non-zero
    /// new type give 3, which pathButtonFunction compares with g_DiffcultyStoneCount.
    /// </summary>
    private int countAllDiffcultyStones(int excludePathIndex, int stoneType)
    {
        int diffCount = 0;

        for (int i = 0; i < Globals.MAX_PATH_BUTTON_COUNT; i++)
        {
            if (i != excludePathIndex)
            {
                if (pathButtonImageCounter[i] != 0)
                {
                    diffCount++;
                }
            }
        }

        if (stoneType != 0)
        {
            diffCount++;
        }

        return diffCount;
    }

    /// <summary>
    /// MAGIC may be chosen only while position 6 holds one of the player's pieces, because
    /// checkCompassResult casts every magic from position 6; any other type is always allowed.
    /// </summary>
    private bool checkIfMagicStonePossible(int stoneType)
    {
        if (stoneType != (int)PathButtonTypeEnum.MAGIC)
        {
            return true;
        }

        if (RunningDinos.ContainsKey(6))
        {
            if (RunningDinos[6].myDinoFlag)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Cycles a path button to its next allowed stone type, wrapping at MAX_PATH_BUTTON_IMAGE_COUNT
    /// back to 0, and skips types that would make every button NOUSE or would be MAGIC with no
    /// player piece on position 6.
    /// </summary>
    public void pathButtonFunction(int pathIndex)
    {
        int prevStone = pathButtonImageCounter[pathIndex];

        int nextStone = prevStone;

        do
        {
            nextStone = (nextStone + 1) % Globals.MAX_PATH_BUTTON_IMAGE_COUNT;
        }
        while (checkIfAllNoUseStoneCase(pathIndex, nextStone) || !checkIfMagicStonePossible(nextStone));

        // Cost of the change: empty to stone takes one, stone to empty returns one, stone to stone
        // costs nothing. Example: with 0 stones left an empty button cannot take a stone (0 - 1 =
        // -1) and the click does nothing, while a button already holding a stone can still cycle.
        int afterInvCount = playerStoneCount;
        if (prevStone != nextStone)
        {
            if (nextStone != 0)
            {
                afterInvCount--;
            }

            if (prevStone != 0)
            {
                afterInvCount++;
            }
        }

        if (afterInvCount < 0)
        {
            return;
        }

        // The cap on buttons holding stones is tested after the inventory; either failure returns
        // without changing the counter, the inventory or the sprite.
        if (countAllDiffcultyStones(pathIndex, nextStone) > (int)Globals.g_DiffcultyStoneCount)
        {
            return;
        }

        playerStoneCount = afterInvCount;
        updateInventoryCount();

        pathButtonImageCounter[pathIndex] = nextStone;
        pathButtons[pathIndex].GetComponent<Image>().sprite = pathImages[nextStone];

        AudioSource.PlayClipAtPoint(pointSound, mainCamera.transform.position);
    }

    /// <summary>
    /// Commits the stones: controls are locked, PROCESS_PATH_STATE stops the clock in FixedUpdate,
    /// and the compass spin picks the action.
    /// </summary>
    public void compassButtonFunction()
    {
        foreach (Button pathButton in pathButtons)
        {
            pathButton.interactable = false;
        }
        passButton.interactable = false;
        compassButton.interactable = false;

        Globals.g_PlayState = PlayStateEnum.PROCESS_PATH_STATE;

        StartCoroutine(compassRotateProcessing());
    }

    /// <summary>
    /// Spins the arrow for 2 seconds, draws a button that is not NOUSE, points the arrow at it,
    /// hides the compass and passes the choice on.
    /// </summary>
    IEnumerator compassRotateProcessing()
    {
        //rotate 2 sec, random gene
        arrowImage.GetComponent<Animator>().enabled = true;
        arrowImage.GetComponentInChildren<Animator>().SetBool("RotateFlag", true);

        yield return new WaitForSeconds(2.0f);

        int choosedButtonNumber = 0;
        do
        {
            // A random integer from 12345 up to but not including 67890, taken modulo the button
            // count, gives the button index; each retry waits 0.1 seconds. The loop ends only once
            // it lands on a button that is not NOUSE, which pathButtonFunction never lets every
            // button become.
            int randomNumber = UnityEngine.Random.Range(12345, 67890);
            choosedButtonNumber = randomNumber % Globals.MAX_PATH_BUTTON_COUNT;

            yield return new WaitForSeconds(0.1f);
        }
        while (pathButtonImageCounter[choosedButtonNumber] == (int)PathButtonTypeEnum.NOUSE);

        //return to 0 deg view and move out button
        arrowImage.GetComponentInChildren<Animator>().SetBool("RotateFlag", false);
        arrowImage.GetComponent<Animator>().enabled = false;

        int choosedButtonType = pathButtonImageCounter[choosedButtonNumber];

        arrowImage.rectTransform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
        // The arrow turns -45 degrees per index from 0, so index 0 stays at 0 degrees and index 3
        // ends at -135 degrees.
        arrowImage.rectTransform.Rotate(new Vector3(0, 0, -45 * choosedButtonNumber));

        yield return new WaitForSeconds(1.5f);

        // play animation button move out
        for (int i = 0; i < Globals.MAX_PATH_BUTTON_COUNT; i++)
        {
            pathButtons[i].GetComponent<Animator>().SetBool("MoveOutFlag", false);
        }

        // wait a for a while
        yield return new WaitForSeconds(0.5f);

        // hide compass board
        compassUI.enabled = false;

        // The compass is hidden before the result is handled, so endTurnProcess later finds
        // compassUI disabled and skips its own hide animation.
        StartCoroutine(processCompassResult(choosedButtonNumber, choosedButtonType));

        yield return null;
    }

    /// <summary>
    /// Acts on the candidates for the chosen type: exactly one is carried out at once, several
    /// become cursors and the turn waits in PRE_ACTION_STATE for cursorTouchedFunction, and none
    /// ends the turn with endTurnProcess(false), so the stones spent are not refunded.
    /// </summary>
    IEnumerator processCompassResult(int choosedButtonNumber, int choosedButtonType)
    {
        // get compass result evaluation, display cursor of action - get evlaution array list
        List<CompassResultInfo> compassResultList = new List<CompassResultInfo>();

        checkCompassResult(choosedButtonNumber, choosedButtonType, compassResultList);

        if (compassResultList.Count == 1)
        {
            int fromPos = compassResultList[0].fromPos;
            int toPos = compassResultList[0].toPos;

            // only one - action, than ready pre-processing
            switch (choosedButtonType)
            {
                case (int)PathButtonTypeEnum.ATTACK:
                    // attack - pre process
                    StartCoroutine(attackPreProcessing(fromPos, toPos));
                    break;
                case (int)PathButtonTypeEnum.MOVE:
                    // move - pre process
                    StartCoroutine(movePreProcessing(fromPos, toPos));
                    break;
                case (int)PathButtonTypeEnum.MAGIC:
                    // magic - pre process
                    StartCoroutine(magicPreProcessing(fromPos, toPos));
                    break;
            }
        }
        else if (compassResultList.Count > 1)
        {
            // if exist, than wait for turning controll follow cursor touch
            switch (choosedButtonType)
            {
                case (int)PathButtonTypeEnum.ATTACK:
                    // attack - display attack cursor
                    createAttackCursor(compassResultList);
                    break;
                case (int)PathButtonTypeEnum.MOVE:
                    // move - display move cursor
                    createMoveCursor(compassResultList);
                    break;
                case (int)PathButtonTypeEnum.MAGIC:
                    // magic - display magic cursor
                    createMagicCursor(compassResultList);
                    break;
            }
        }
        else
        {
            StartCoroutine(endTurnProcess(false));
        }

        yield return null;
    }

    /// <summary>
    /// Fills the list with (from, to) candidates. MAGIC pairs position 6 with every opponent piece,
    /// whichever button was chosen; ATTACK and MOVE follow the chosen path from each of the
    /// player's pieces and keep destinations holding an opponent piece or empty ones, respectively.
    /// Out-of-range arguments leave the list unchanged.
    /// </summary>
    private void checkCompassResult(int choosedButtonNumber, int choosedButtonType, List<CompassResultInfo> compassResultList)
    {
        if (choosedButtonNumber < Globals.MAX_PATH_BUTTON_COUNT &&
            choosedButtonType < Globals.MAX_PATH_BUTTON_IMAGE_COUNT &&
            compassResultList != null)
        {
            compassResultList.Clear();

            foreach (DinoInfo tmpDino in RunningDinos.Values)
            {
                if (choosedButtonType == (int)PathButtonTypeEnum.MAGIC)
                {
                    if (!tmpDino.myDinoFlag)
                    {
                        CompassResultInfo crInfo = new CompassResultInfo();
                        crInfo.fromPos = 6;
                        crInfo.toPos = tmpDino.dinoPos;
                        compassResultList.Add(crInfo);
                    }
                }
                else if (choosedButtonType == (int)PathButtonTypeEnum.ATTACK)
                {
                    if (tmpDino.myDinoFlag)
                    {
                        // 0 from the lookup means no path in that direction and fails the range
                        // test below.
                        int destIndex = getDestPosIndexWithPathNumber(tmpDino.dinoPos, choosedButtonNumber);

                        if (destIndex > 0 && destIndex <= Globals.MAX_POSITION_COUNT)
                        {
                            if (RunningDinos.ContainsKey(destIndex))
                            {
                                if (!RunningDinos[destIndex].myDinoFlag)
                                {
                                    CompassResultInfo crInfo = new CompassResultInfo();
                                    crInfo.fromPos = tmpDino.dinoPos;
                                    crInfo.toPos = destIndex;
                                    compassResultList.Add(crInfo);
                                }
                            }
                        }
                    }
                }
                else if (choosedButtonType == (int)PathButtonTypeEnum.MOVE)
                {
                    if (tmpDino.myDinoFlag)
                    {
                        int destIndex = getDestPosIndexWithPathNumber(tmpDino.dinoPos, choosedButtonNumber);

                        if (destIndex > 0 && destIndex <= Globals.MAX_POSITION_COUNT)
                        {
                            if (!RunningDinos.ContainsKey(destIndex))
                            {
                                CompassResultInfo crInfo = new CompassResultInfo();
                                crInfo.fromPos = tmpDino.dinoPos;
                                crInfo.toPos = destIndex;
                                compassResultList.Add(crInfo);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps a position and a path button index to the position reached, or 0 when that path leads
    /// nowhere; for each position the entries cover exactly the neighbours getNeighborPosList
    /// lists. The client's table is the server's with every path index shifted by 4 modulo 8, which
    /// is 4 × 45 degrees of arrow turn, matching the client camera turned 180 degrees. Example:
    /// from 1, path 1 reaches 4 on the server and path 5 reaches 4 on the client.
    /// </summary>
    private int getDestPosIndexWithPathNumber(int fromPosIndex, int pathNumber)
    {
        if ((Globals.g_MultiModeFlag && Globals.g_ServerFlag) || !Globals.g_MultiModeFlag)
        {
            if (fromPosIndex == 1 && pathNumber == 1)
            {
                return 4;
            }
            else if (fromPosIndex == 1 && pathNumber == 2)
            {
                return 2;
            }
            else if (fromPosIndex == 2 && pathNumber == 0)
            {
                return 4;
            }
            else if (fromPosIndex == 2 && pathNumber == 2)
            {
                return 3;
            }
            else if (fromPosIndex == 2 && pathNumber == 6)
            {
                return 1;
            }
            else if (fromPosIndex == 3 && pathNumber == 6)
            {
                return 2;
            }
            else if (fromPosIndex == 3 && pathNumber == 7)
            {
                return 4;
            }
            else if (fromPosIndex == 4 && pathNumber == 7)
            {
                return 5;
            }
            else if (fromPosIndex == 4 && pathNumber == 0)
            {
                return 6;
            }
            else if (fromPosIndex == 4 && pathNumber == 1)
            {
                return 7;
            }
            else if (fromPosIndex == 4 && pathNumber == 3)
            {
                return 3;
            }
            else if (fromPosIndex == 4 && pathNumber == 4)
            {
                return 2;
            }
            else if (fromPosIndex == 4 && pathNumber == 5)
            {
                return 1;
            }
            else if (fromPosIndex == 5 && pathNumber == 1)
            {
                return 8;
            }
            else if (fromPosIndex == 5 && pathNumber == 2)
            {
                return 6;
            }
            else if (fromPosIndex == 5 && pathNumber == 3)
            {
                return 4;
            }
            else if (fromPosIndex == 6 && pathNumber == 6)
            {
                return 5;
            }
            else if (fromPosIndex == 6 && pathNumber == 0)
            {
                return 8;
            }
            else if (fromPosIndex == 6 && pathNumber == 2)
            {
                return 7;
            }
            else if (fromPosIndex == 6 && pathNumber == 4)
            {
                return 4;
            }
            else if (fromPosIndex == 7 && pathNumber == 5)
            {
                return 4;
            }
            else if (fromPosIndex == 7 && pathNumber == 6)
            {
                return 6;
            }
            else if (fromPosIndex == 7 && pathNumber == 7)
            {
                return 8;
            }
            else if (fromPosIndex == 8 && pathNumber == 7)
            {
                return 9;
            }
            else if (fromPosIndex == 8 && pathNumber == 0)
            {
                return 10;
            }
            else if (fromPosIndex == 8 && pathNumber == 1)
            {
                return 11;
            }
            else if (fromPosIndex == 8 && pathNumber == 3)
            {
                return 7;
            }
            else if (fromPosIndex == 8 && pathNumber == 4)
            {
                return 6;
            }
            else if (fromPosIndex == 8 && pathNumber == 5)
            {
                return 5;
            }
            else if (fromPosIndex == 9 && pathNumber == 2)
            {
                return 10;
            }
            else if (fromPosIndex == 9 && pathNumber == 3)
            {
                return 8;
            }
            else if (fromPosIndex == 10 && pathNumber == 6)
            {
                return 9;
            }
            else if (fromPosIndex == 10 && pathNumber == 2)
            {
                return 11;
            }
            else if (fromPosIndex == 10 && pathNumber == 4)
            {
                return 8;
            }
            else if (fromPosIndex == 11 && pathNumber == 5)
            {
                return 8;
            }
            else if (fromPosIndex == 11 && pathNumber == 6)
            {
                return 10;
            }
        }
        else
        {
            if (fromPosIndex == 1 && pathNumber == 5)
            {
                return 4;
            }
            else if (fromPosIndex == 1 && pathNumber == 6)
            {
                return 2;
            }
            else if (fromPosIndex == 2 && pathNumber == 2)
            {
                return 1;
            }
            else if (fromPosIndex == 2 && pathNumber == 4)
            {
                return 4;
            }
            else if (fromPosIndex == 2 && pathNumber == 6)
            {
                return 3;
            }
            else if (fromPosIndex == 3 && pathNumber == 2)
            {
                return 2;
            }
            else if (fromPosIndex == 3 && pathNumber == 3)
            {
                return 4;
            }
            else if (fromPosIndex == 4 && pathNumber == 7)
            {
                return 3;
            }
            else if (fromPosIndex == 4 && pathNumber == 0)
            {
                return 2;
            }
            else if (fromPosIndex == 4 && pathNumber == 1)
            {
                return 1;
            }
            else if (fromPosIndex == 4 && pathNumber == 3)
            {
                return 5;
            }
            else if (fromPosIndex == 4 && pathNumber == 4)
            {
                return 6;
            }
            else if (fromPosIndex == 4 && pathNumber == 5)
            {
                return 7;
            }
            else if (fromPosIndex == 5 && pathNumber == 5)
            {
                return 8;
            }
            else if (fromPosIndex == 5 && pathNumber == 6)
            {
                return 6;
            }
            else if (fromPosIndex == 5 && pathNumber == 7)
            {
                return 4;
            }
            else if (fromPosIndex == 6 && pathNumber == 6)
            {
                return 7;
            }
            else if (fromPosIndex == 6 && pathNumber == 0)
            {
                return 4;
            }
            else if (fromPosIndex == 6 && pathNumber == 2)
            {
                return 5;
            }
            else if (fromPosIndex == 6 && pathNumber == 4)
            {
                return 8;
            }
            else if (fromPosIndex == 7 && pathNumber == 1)
            {
                return 4;
            }
            else if (fromPosIndex == 7 && pathNumber == 2)
            {
                return 6;
            }
            else if (fromPosIndex == 7 && pathNumber == 3)
            {
                return 8;
            }
            else if (fromPosIndex == 8 && pathNumber == 7)
            {
                return 7;
            }
            else if (fromPosIndex == 8 && pathNumber == 0)
            {
                return 6;
            }
            else if (fromPosIndex == 8 && pathNumber == 1)
            {
                return 5;
            }
            else if (fromPosIndex == 8 && pathNumber == 3)
            {
                return 9;
            }
            else if (fromPosIndex == 8 && pathNumber == 4)
            {
                return 10;
            }
            else if (fromPosIndex == 8 && pathNumber == 5)
            {
                return 11;
            }
            else if (fromPosIndex == 9 && pathNumber == 6)
            {
                return 10;
            }
            else if (fromPosIndex == 9 && pathNumber == 7)
            {
                return 8;
            }
            else if (fromPosIndex == 10 && pathNumber == 6)
            {
                return 11;
            }
            else if (fromPosIndex == 10 && pathNumber == 0)
            {
                return 8;
            }
            else if (fromPosIndex == 10 && pathNumber == 2)
            {
                return 9;
            }
            else if (fromPosIndex == 11 && pathNumber == 1)
            {
                return 8;
            }
            else if (fromPosIndex == 11 && pathNumber == 2)
            {
                return 10;
            }
        }

        return 0;
    }

    /// <summary>
    /// A position is free for a move exactly when no piece is keyed under it.
    /// </summary>
    private bool checkPosMovable(int endPosIndex)
    {
        if (!RunningDinos.ContainsKey(endPosIndex))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Chooses a free neighbour by fixed preferences: from 9, 10 or 11 only to 8; from 8 to 6, else
    /// 5, else 7; from 5 or 7 to 4 only while 6 is occupied; from 6 to 4 only while 5 and 7 are
    /// both occupied. Every other case returns 0, including pieces on 1 to 4, so a piece can have
    /// free neighbours and still not move. Example: from 8 with 6 taken and 5 free, the answer is
    /// 5.
    /// </summary>
    private int getMovePosForCOM(int dinoPosIndex)
    {
        List<int> tmpNeighborPosList = new List<int>();
        List<int> retPosList = new List<int>();

        getNeighborPosList(dinoPosIndex, tmpNeighborPosList);

        foreach (int tmpPos in tmpNeighborPosList)
        {
            if (checkPosMovable(tmpPos))
            {
                retPosList.Add(tmpPos);
            }
        }

        if (retPosList.Count == 0)
        {
            return 0;
        }

        if (dinoPosIndex == 9 || dinoPosIndex == 11)
        {
            if (retPosList.Contains(8))
            {
                return 8;
            }
        }
        else if (dinoPosIndex == 10)
        {
            if (retPosList.Contains(8))
            {
                return 8;
            }
        }
        else if (dinoPosIndex == 8)
        {
            if (retPosList.Contains(6))
            {
                return 6;
            }
            else if (retPosList.Contains(5))
            {
                return 5;
            }
            else if (retPosList.Contains(7))
            {
                return 7;
            }
        }
        else if (dinoPosIndex == 5 || dinoPosIndex == 7)
        {
            if (!retPosList.Contains(6) && retPosList.Contains(4))
            {
                return 4;
            }
        }
        else if (dinoPosIndex == 6)
        {
            if (!retPosList.Contains(5) && !retPosList.Contains(7) && retPosList.Contains(4))
            {
                return 4;
            }
        }

        return 0;
    }

    /// <summary>
    /// Same pattern as createAttackCursor with Move_&lt;from&gt;_to_&lt;to&gt; names, and it also
    /// logs the candidate count.
    /// </summary>
    private void createMoveCursor(List<CompassResultInfo> resultInfoList)
    {
        if (resultInfoList != null && resultInfoList.Count > 0)
        {
            playDebugLog("Move CursorInfoList count is " + resultInfoList.Count);

            foreach (CompassResultInfo tmpInfo in resultInfoList)
            {
                string objName = "Move_" + tmpInfo.fromPos + "_to_" + tmpInfo.toPos;

                GameObject cursorParent = GameObject.Find("GroundCursors");
                if (cursorParent.transform.Find(objName) == null)
                {
                    GameObject cursor = Instantiate(moveCursorPrefab);

                    cursor.transform.parent = cursorParent.transform;
                    cursor.name = objName;

                    Vector3 tmpPos = Globals.positionArray[tmpInfo.toPos - 1];
                    tmpPos.y = 1f;
                    cursor.transform.position = tmpPos;
                }
            }

            Globals.g_PlayState = PlayStateEnum.PRE_ACTION_STATE;
        }
    }

    /// <summary>
    /// Passing 0 as the target to updateDinoImages sets only the mover's portrait. As with attacks,
    /// multiplayer only sends the MOVE message here.
    /// </summary>
    private IEnumerator movePreProcessing(int fromPosIndex, int toPosIndex)
    {
        if (fromPosIndex > 0 && fromPosIndex <= Globals.MAX_POSITION_COUNT &&
            toPosIndex > 0 && toPosIndex <= Globals.MAX_POSITION_COUNT)
        {
            updateDinoImages(fromPosIndex, 0);
            if (Globals.g_MultiModeFlag)
            {
                networkManager.GetComponent<NetworkManagerHUD_Custom>().SendPlayContentMsg((int)PlayContentTypeEnum.MOVE, fromPosIndex, toPosIndex, 0, 0);
            }
            else
            {
                RunningDinos[fromPosIndex].dinoObject.GetComponent<DinoAction>().move(fromPosIndex, toPosIndex);
            }
        }

        // no wait
        yield return null;
    }

    /// <summary>
    /// Target of moveMessageCallback; starts the move animation without sending anything.
    /// </summary>
    public void movePostProcessing(int fromPosIndex, int toPosIndex)
    {
        if (fromPosIndex > 0 && fromPosIndex <= Globals.MAX_POSITION_COUNT &&
                toPosIndex > 0 && toPosIndex <= Globals.MAX_POSITION_COUNT)
        {
            updateDinoImages(fromPosIndex, 0);

            RunningDinos[fromPosIndex].dinoObject.GetComponent<DinoAction>().move(fromPosIndex, toPosIndex);
        }
    }

    /// <summary>
    /// Re-keys the moved piece: dinoPos is set to the new position, the old key removed and the new
    /// one added, so key and dinoPos stay equal. Add would throw on an occupied target; move
    /// candidates only ever hold empty positions.
    /// </summary>
    public void finishDinoMove(int fromPosIndex, int toPosIndex)
    {
        DinoInfo movedDinoInfo = RunningDinos[fromPosIndex];
        movedDinoInfo.dinoPos = toPosIndex;

        RunningDinos.Remove(fromPosIndex);
        RunningDinos.Add(toPosIndex, movedDinoInfo);

        StartCoroutine(endTurnProcess(false));
    }

    /// <summary>
    /// Same pattern as createAttackCursor with Magic_&lt;from&gt;_to_&lt;to&gt; names.
    /// </summary>
    private void createMagicCursor(List<CompassResultInfo> resultInfoList)
    {
        if (resultInfoList != null && resultInfoList.Count > 0)
        {
            foreach (CompassResultInfo tmpInfo in resultInfoList)
            {
                string objName = "Magic_" + tmpInfo.fromPos + "_to_" + tmpInfo.toPos;

                GameObject cursorParent = GameObject.Find("GroundCursors");
                if (cursorParent.transform.Find(objName) == null)
                {
                    GameObject cursor = Instantiate(magicCursorPrefab);

                    cursor.transform.parent = cursorParent.transform;
                    cursor.name = objName;

                    Vector3 tmpPos = Globals.positionArray[tmpInfo.toPos - 1];
                    tmpPos.y = 1f;
                    cursor.transform.position = tmpPos;
                }
            }

            Globals.g_PlayState = PlayStateEnum.PRE_ACTION_STATE;
        }
    }

    /// <summary>
    /// Only the target is range-checked; fromPosIndex comes from checkCompassResult, which always
    /// uses 6, and updateDinoImages needs a piece there. Unlike attack and move, the animation is
    /// started on the target's DinoAction.
    /// </summary>
    private IEnumerator magicPreProcessing(int fromPosIndex, int toPosIndex)
    {
        if (toPosIndex > 0 && toPosIndex <= Globals.MAX_POSITION_COUNT)
        {
            updateDinoImages(fromPosIndex, toPosIndex);  // magic - use left image

            int magicEffectType = (int)MagicEffectTypeEnum.FIRE;

            if (Globals.g_MultiModeFlag)
            {
                networkManager.GetComponent<NetworkManagerHUD_Custom>().SendPlayContentMsg((int)PlayContentTypeEnum.MAGIC, fromPosIndex, toPosIndex, 0, magicEffectType);
            }
            else
            {
                RunningDinos[toPosIndex].dinoObject.GetComponent<DinoAction>().magic(fromPosIndex, toPosIndex);

                AudioSource.PlayClipAtPoint(mainTrexRoar, mainCamera.transform.position);

                if (magicEffectType == (int)MagicEffectTypeEnum.FIRE)
                {
                    generateFireWorkEffect(fromPosIndex, toPosIndex);
                }
                else if (magicEffectType == (int)MagicEffectTypeEnum.LIGHTENING)
                {
                    generateLighteningEffect(toPosIndex);
                }
                else if (magicEffectType == (int)MagicEffectTypeEnum.ROCKFALL)
                {
                    generateRockFallEffect(toPosIndex);
                }
            }
        }

        // no wait
        yield return null;
    }

    /// <summary>
    /// Target of magicMessageCallback; repeats the single-mode branch of magicPreProcessing without
    /// sending anything.
    /// </summary>
    public void magicPostProcessing(int fromPosIndex, int toPosIndex)
    {
        if (toPosIndex > 0 && toPosIndex <= Globals.MAX_POSITION_COUNT)
        {
            updateDinoImages(fromPosIndex, toPosIndex);  // magic - use left image

            int magicEffectType = (int)MagicEffectTypeEnum.FIRE;

            RunningDinos[toPosIndex].dinoObject.GetComponent<DinoAction>().magic(fromPosIndex, toPosIndex);

            // play sound in attack start
            AudioSource.PlayClipAtPoint(mainTrexRoar, mainCamera.transform.position);

            if (magicEffectType == (int)MagicEffectTypeEnum.FIRE)
            {
                generateFireWorkEffect(fromPosIndex, toPosIndex);
            }
            else if (magicEffectType == (int)MagicEffectTypeEnum.LIGHTENING)
            {
                generateLighteningEffect(toPosIndex);
            }
            else if (magicEffectType == (int)MagicEffectTypeEnum.ROCKFALL)
            {
                generateRockFallEffect(toPosIndex);
            }
        }
    }

    /// <summary>
    /// Damage is the caster's magicValue minus half the target's defenseValue with integer
    /// division: magic 8 against defense 3 gives 8 - 1 = 7. Both lookups run before the null test,
    /// so both positions must still be in RunningDinos. As in finishDinoAttack, the end check runs
    /// only on the server or in single mode, and the turn always ends.
    /// </summary>
    public void finishDinoMagic(int fromPosIndex, int toPosIndex)
    {
        GameObject toGameObject = RunningDinos[toPosIndex].dinoObject;

        int magicValue = Globals.g_DinoSelectInfos[RunningDinos[fromPosIndex].dinoIndex - 1].magicValue;
        int defValue = Globals.g_DinoSelectInfos[RunningDinos[toPosIndex].dinoIndex - 1].defenseValue;

        if (toGameObject != null)
        {
            AudioSource.PlayClipAtPoint(pointSound, mainCamera.transform.position);

            int dinoHpBarResult = toGameObject.GetComponent<HPBar>().minusHPBarValue(magicValue - defValue / 2);

            if (dinoHpBarResult == 0)
            {
                RunningDinos.Remove(toPosIndex);

                if ((Globals.g_MultiModeFlag && Globals.g_ServerFlag) || !Globals.g_MultiModeFlag)
                {
                    checkGameEnd();
                }
            }
        }

        StartCoroutine(endTurnProcess(false));
    }

    /// <summary>
    /// Appends positions 1 to MAX_POSITION_COUNT in order; ComDinoAction's round-robin scan relies
    /// on this order.
    /// </summary>
    private void getPosListAll(List<int> retPosList)
    {
        for (int i = 1; i <= Globals.MAX_POSITION_COUNT; i++)
        {
            retPosList.Add(i);
        }
    }

    /// <summary>
    /// Board adjacency: 4 and 8 are hubs. 1, 2 and 3 each touch 4, in a chain 1-2-3; 5, 6 and 7
    /// each touch both 4 and 8, in a chain 5-6-7; 9, 10 and 11 each touch 8, in a chain 9-10-11.
    /// Any other position adds nothing, so the computer finders return 0 for it.
    /// </summary>
    private void getNeighborPosList(int dinoPosIndex, List<int> retPosList)
    {
        if (dinoPosIndex == 1)
        {
            retPosList.Add(2);
            retPosList.Add(4);
        }
        else if (dinoPosIndex == 2)
        {
            retPosList.Add(1);
            retPosList.Add(3);
            retPosList.Add(4);
        }
        else if (dinoPosIndex == 3)
        {
            retPosList.Add(2);
            retPosList.Add(4);
        }
        else if (dinoPosIndex == 4)
        {
            retPosList.Add(1);
            retPosList.Add(2);
            retPosList.Add(3);
            retPosList.Add(5);
            retPosList.Add(6);
            retPosList.Add(7);
        }
        else if (dinoPosIndex == 5)
        {
            retPosList.Add(4);
            retPosList.Add(6);
            retPosList.Add(8);
        }
        else if (dinoPosIndex == 6)
        {
            retPosList.Add(4);
            retPosList.Add(5);
            retPosList.Add(7);
            retPosList.Add(8);
        }
        else if (dinoPosIndex == 7)
        {
            retPosList.Add(4);
            retPosList.Add(6);
            retPosList.Add(8);
        }
        else if (dinoPosIndex == 8)
        {
            retPosList.Add(9);
            retPosList.Add(10);
            retPosList.Add(11);
            retPosList.Add(5);
            retPosList.Add(6);
            retPosList.Add(7);
        }
        else if (dinoPosIndex == 9)
        {
            retPosList.Add(8);
            retPosList.Add(10);
        }
        else if (dinoPosIndex == 10)
        {
            retPosList.Add(8);
            retPosList.Add(9);
            retPosList.Add(11);
        }
        else if (dinoPosIndex == 11)
        {
            retPosList.Add(8);
            retPosList.Add(10);
        }
    }

    /// <summary>
    /// Handles a touch on a ground cursor by parsing its name: Attack_3_to_5 splits on '_' into
    /// Attack, 3, to and 5, giving an attack from 3 to 5. The flag is set before any test, so even
    /// a touch rejected below blocks later touches until endTurnProcess clears it. The action
    /// starts only in PRE_ACTION_STATE, and int.Parse throws on a non-numeric part.
    /// </summary>
    public void cursorTouchedFunction(string cursorName)
    {
        if (cursorTouchedFlag)
        {
            return;
        }

        cursorTouchedFlag = true;

        if (cursorName != null && cursorName.Length > 0)
        {
            //Cursor name type : Move / Attack / Magic by string table
            //Move_from_to_to 
            //Attack_from_to_to
            //Magic_from_to_to

            string[] nameSplits = cursorName.Split('_');

            if (nameSplits.Length == 4)
            {
                int fromPosNumber = int.Parse(nameSplits[1]);
                int toPosNumber = int.Parse(nameSplits[3]);

                Debug.Log("[cursorTouchedFunction] posIndex : " + toPosNumber);

                if (Globals.g_PlayState == PlayStateEnum.PRE_ACTION_STATE && cursorName.StartsWith("Move"))
                {
                    StartCoroutine(movePreProcessing(fromPosNumber, toPosNumber));
                }
                else if (Globals.g_PlayState == PlayStateEnum.PRE_ACTION_STATE && cursorName.StartsWith("Attack"))
                {
                    StartCoroutine(attackPreProcessing(fromPosNumber, toPosNumber));
                }
                else if (Globals.g_PlayState == PlayStateEnum.PRE_ACTION_STATE && cursorName.StartsWith("Magic"))
                {
                    StartCoroutine(magicPreProcessing(fromPosNumber, toPosNumber));
                }
            }
        }
    }

    /// <summary>
    /// On the player's turn the acting piece shows on the left and the target on the right;
    /// otherwise the acting piece shows on the right and the target on the left. toPosIndex 0
    /// leaves the target portrait as it was. Each looked-up position must be in RunningDinos.
    /// </summary>
    private void updateDinoImages(int fromPosIndex, int toPosIndex)
    {
        if (Globals.g_MyTurnFlag)
        {
            leftDinoImage.texture = leftDinoImages[RunningDinos[fromPosIndex].dinoIndex - 1].texture;

            if (toPosIndex > 0)
            {
                rightDinoImage.texture = rightDinoImages[RunningDinos[toPosIndex].dinoIndex - 1].texture;
            }
        }
        else
        {
            if (toPosIndex > 0)
            {
                leftDinoImage.texture = leftDinoImages[RunningDinos[toPosIndex].dinoIndex - 1].texture;
            }

            rightDinoImage.texture = rightDinoImages[RunningDinos[fromPosIndex].dinoIndex - 1].texture;
        }
    }

    /// <summary>
    /// The popup's texts double as its state: both button handlers branch on the button texts set
    /// here. An already open popup is left as it is, so Escape cannot replace a game-end popup.
    /// </summary>
    private void openPlayOnExitPopup()
    {
        if (!popUpUI.enabled)
        {
            popUpUI.GetComponentsInChildren<Text>()[0].text = "Quit Game ?";
            popUpUI.GetComponentsInChildren<Text>()[1].text = "YES";
            popUpUI.GetComponentsInChildren<Text>()[2].text = "NO";

            popUpUI.enabled = true;

            popUpUI.GetComponentInChildren<Animator>().SetBool("PopupWindow", true);
        }
    }

    /// <summary>
    /// winIntFlag is read from the server's or single player's side and swapped on the client, so
    /// one flag shows YOU WIN on one side and YOU LOSE on the other. An unknown flag leaves the
    /// texts as they were but still opens the popup. The button texts chosen here decide what the
    /// button handlers do.
    /// </summary>
    public void openGameEndPopup(int winIntFlag)
    {
        string popupTitle = null;
        string firstButtonText = null;
        string secondButtonText = null;

        if (!Globals.g_MultiModeFlag || (Globals.g_MultiModeFlag && Globals.g_ServerFlag))
        {
            if (winIntFlag == 1)
            {
                popupTitle = "YOU WIN";
                firstButtonText = "REPLAY";
                secondButtonText = "EXIT";
            }
            else if (winIntFlag == -1)
            {
                popupTitle = "YOU LOSE";
                firstButtonText = "REPLAY";
                secondButtonText = "EXIT";
            }
            else if (winIntFlag == 0)
            {
                popupTitle = "GAME STOPPED";
                firstButtonText = "OK";
                secondButtonText = "EXIT";
            }
        }
        else
        {
            if (winIntFlag == -1)
            {
                popupTitle = "YOU WIN";
                firstButtonText = "REPLAY";
                secondButtonText = "EXIT";
            }
            else if (winIntFlag == 1)
            {
                popupTitle = "YOU LOSE";
                firstButtonText = "REPLAY";
                secondButtonText = "EXIT";
            }
            else if (winIntFlag == 0)
            {
                popupTitle = "GAME STOPPED";
                firstButtonText = "OK";
                secondButtonText = "EXIT";
            }
        }

        if (popupTitle != null)
        {
            popUpUI.GetComponentsInChildren<Text>()[0].text = popupTitle;
            popUpUI.GetComponentsInChildren<Text>()[1].text = firstButtonText;
            popUpUI.GetComponentsInChildren<Text>()[2].text = secondButtonText;
        }

        if (!popUpUI.enabled)
        {
            popUpUI.enabled = true;

            popUpUI.GetComponentInChildren<Animator>().SetBool("PopupWindow", true);
        }
    }

    /// <summary>
    /// Hides the popup, then acts on the first button's text: REPLAY reloads the match, YES
    /// surrenders, OK leaves for the title scene.
    /// </summary>
    public void popupFirstButtonFunction()
    {
        if (popUpUI.enabled)
        {
            popUpUI.GetComponentInChildren<Animator>().SetBool("PopupWindow", false);
            popUpUI.enabled = false;
        }

        string popupText = popUpUI.GetComponentsInChildren<Text>()[1].text;

        if (popupText == "REPLAY")
        {
            SceneManager.LoadScene("Dummy");
            SceneManager.LoadScene("Play");
        }
        else if (popupText == "YES")
        {
            // Surrender: the local record takes a loss directly, without processEndGameResult, and
            // only the lose count is saved. The flag sent is the server-side result, -1 from the
            // server and 1 from a client, so both ends read it as the sender losing, and
            // openGameEndPopup shows YOU LOSE locally.
            Globals.g_PlayOnFlag = false;

            Globals.myLoseCount++;
            Globals.opWinCount++;

            SaveInfo.saveLoseCount(Globals.myLoseCount);

            int winIntFlag = -1;

            if (Globals.g_MultiModeFlag)
            {
                if (!Globals.g_ServerFlag)
                {
                    winIntFlag = 1;
                }

                networkManager.GetComponent<NetworkManagerHUD_Custom>().SendEndGameMsg(winIntFlag);
            }

            openGameEndPopup(winIntFlag);
        }
        else if (popupText == "OK")
        {
            // OK follows a stopped game: in multiplayer the opponent is told 0 and the network is
            // closed before the title scene loads.
            if (Globals.g_MultiModeFlag)
            {
                networkManager.GetComponent<NetworkManagerHUD_Custom>().SendEndGameMsg(0);
                networkManager.GetComponent<NetworkManagerHUD_Custom>().closeNetwork();
            }

            SceneManager.LoadScene("Title");

            if (Globals.g_UseAdmobFlag)
            {
                Globals.bannerView.Hide();
            }
        }
    }

    /// <summary>
    /// NO only closes the quit popup; EXIT leaves the match the same way OK does, sending 0 and
    /// closing the network in multiplayer.
    /// </summary>
    public void popupSecondButtonFunction()
    {
        if (popUpUI.enabled)
        {
            popUpUI.GetComponentInChildren<Animator>().SetBool("PopupWindow", false);
            popUpUI.enabled = false;
        }

        string popupText = popUpUI.GetComponentsInChildren<Text>()[2].text;

        if (popupText == "NO")
        {
            // do nothing
        }
        else if (popupText == "EXIT")
        {
            if (Globals.g_MultiModeFlag)
            {
                networkManager.GetComponent<NetworkManagerHUD_Custom>().SendEndGameMsg(0);
                networkManager.GetComponent<NetworkManagerHUD_Custom>().closeNetwork();
            }

            SceneManager.LoadScene("Title");

            if (Globals.g_UseAdmobFlag)
            {
                Globals.bannerView.Hide();
            }
        }
    }

    /// <summary>
    /// Spawns the lightning effect at height 80 above the target position and plays its sound at
    /// the camera.
    /// </summary>
    private void generateLighteningEffect(int posIndex)
    {
        GameObject lighteningObj = Instantiate(LighteningPrefab);
        Vector3 objPos = Globals.positionArray[posIndex - 1];
        objPos.y = 80f;
        lighteningObj.transform.position = objPos;

        AudioSource.PlayClipAtPoint(lightSound, mainCamera.transform.position);
    }

    /// <summary>
    /// Start and end points come from positionArray at each index minus one and are written into
    /// the effect's MoveFireAttack component.
    /// </summary>
    private void generateFireWorkEffect(int startPosIndex, int endPosIndex)
    {
        GameObject fireWorkObj = Instantiate(FireWorkPrefab);
        Vector3 startPos = Globals.positionArray[startPosIndex - 1];
        Vector3 endPos = Globals.positionArray[endPosIndex - 1];

        fireWorkObj.GetComponent<MoveFireAttack>().startPos = startPos;
        fireWorkObj.GetComponent<MoveFireAttack>().endPos = endPos;

        AudioSource.PlayClipAtPoint(fireSound, mainCamera.transform.position);
    }

    /// <summary>
    /// Spawns the rock-fall effect at height 100 above the target position and plays its sound at
    /// the camera.
    /// </summary>
    private void generateRockFallEffect(int posIndex)
    {
        GameObject rockFallObj = Instantiate(RockFallPrefab);
        Vector3 startPos = Globals.positionArray[posIndex - 1];
        startPos.y = 100f;
        rockFallObj.transform.position = startPos;

        AudioSource.PlayClipAtPoint(rockFallSound, mainCamera.transform.position);
    }
}
