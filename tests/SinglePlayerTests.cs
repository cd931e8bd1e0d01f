/*
 * Plays the single-player flow with the GameDriver and EngineHost helpers, from the title screen
 * through mode select and team selection into the Play scene. In Play the tests cover spins,
 * cursors, attacks, magic, passing, the turn timer, the computer's turn, surrender, replay, exit
 * and the escape key. Each test calls start() first and then advances time with seconds or
 * EngineHost.step, so what an assertion sees depends on how long the game's scripts take to move a
 * piece or hand over a turn. Results are read from UI text, sprites, slider values, piece
 * transforms and Globals. Globals also carries the turn flag, the teams and the win and lose
 * counts across scene loads.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameDriver;

// The single-player jobs, each run from the start through the game's own scripts.
public class SinglePlayerTests
{
    [Fact]
    public void titleThenModeSelectThenSinglePlayReachSelection()
    {
        start();
        Assert.Equal("Title", scene);
        click("StartButton");
        Assert.Equal("Multi", scene);
        click("SinglePlayButton");
        Assert.Equal("Manage", scene);
        Assert.Equal("TIRANO\nSAURUS", text("DinoName"));
        // Single play creates no NetworkManager object.
        Assert.Null(piece("NetworkManager"));
    }

    [Fact]
    public void backAndNextBrowseTheNineWrappingBothWays()
    {
        start();
        toSelection();
        // Back on the first dino wraps to the ninth. The two Next taps below then pass the ninth
        // and land on the second, so Next wraps as well.
        click("BackButton");
        Assert.Equal(("ANKYLO\nSAURUS", "dino9"), (text("DinoName"), find<Image>("DinoImage").sprite.name));
        // The sliders follow the dino on show.
        Assert.Equal((70f, 20f, 10f), (find<Slider>("AttackSlider").value, find<Slider>("MagicSlider").value, find<Slider>("DefenseSlider").value));
        click("NextButton");
        click("NextButton");
        Assert.Equal(("CARNO\nTAURUS", "dino2"), (text("DinoName"), find<Image>("DinoImage").sprite.name));
    }

    [Fact]
    public void theSelectTogglePicksUpToThreeAndGoWorksOnlyAtThree()
    {
        start();
        toSelection();
        // The loop toggles dinos 1 to 4 in turn and ends on dino 5, so the fourth pick comes after
        // the limit of three is already reached.
        for (int i = 0; i < 4; i++)
        {
            toggle("SelectToggle");
            click("NextButton");
        }
        Assert.True(find<Button>("GoButton").enabled);
        click("BackButton");
        click("BackButton");
        // Three Backs from dino 5 return to dino 2, which is still picked.
        click("BackButton");
        Assert.True(find<Toggle>("SelectToggle").isOn);
        toggle("SelectToggle");
        // A null sprite gives an empty name, so an empty slot reads "/0" (no name, alpha 0).
        string[] thumbnails = new[] { 1, 2, 3 }.Select(n => find<Image>("SelectedImage" + n)).Select(im => im.sprite?.name + "/" + im.color.a).ToArray();
        // Dropping dino 2 moves dino 3 up into the second thumbnail, and Go turns off with only
        // two picks.
        Assert.Equal(new[] { "dino1/1", "dino3/1", "/0" }, thumbnails);
        Assert.False(find<Button>("GoButton").enabled);
        click("GoButton");
        // Clicking the disabled Go button leaves the scene unchanged.
        Assert.Equal("Manage", scene);
    }

    [Fact]
    public void goSetsDifficultyAndBothTeamsAndLoadsPlay()
    {
        start();
        toSelection();
        toggle("FourStoneToggle");
        // Turning on the four-stone toggle switches the six-stone one off.
        Assert.False(find<Toggle>("SixStoneToggle").isOn);
        // The picks go in order dino 1, dino 3 (after two Nexts) and dino 2 (after one Back).
        toggle("SelectToggle");
        click("NextButton");
        click("NextButton");
        toggle("SelectToggle");
        click("BackButton");
        toggle("SelectToggle");
        click("GoButton");
        Assert.Equal("Play", scene);
        Assert.Equal(DiffcultyEnum.FOUR_STONE_MODE, Globals.g_DiffcultyStoneCount);
        // The player's pieces take positions 1 to 3 in the order they were picked. The computer's
        // team in this run is 2, 5 and 8 on positions 9 to 11.
        Assert.Equal(new[] { "1@1", "3@2", "2@3", "2@9", "5@10", "8@11" },
            Globals.playerDinoList.Select(d => d.dinoIndex + "@" + d.dinoPos).ToArray());
        Assert.Equal(3, Globals.playerDinoList.Count(d => d.myDinoFlag));
    }

    [Fact]
    public void playStartsWithPiecesStonesInfoAndBannerThenOpensTheCompass()
    {
        start();
        toSelection();
        for (int i = 0; i < 3; i++)
        {
            toggle("SelectToggle");
            click("NextButton");
        }
        click("GoButton");
        // The Play scene runs a few steps before anything is checked.
        EngineHost.step(3);
        GameManager gm = game;
        // RunningDinos is keyed by board position, not by piece number.
        Assert.Equal(new[] { 1, 2, 3, 9, 10, 11 }, gm.RunningDinos.Keys.OrderBy(k => k).ToArray());
        foreach (DinoInfo d in gm.RunningDinos.Values)
        {
            Assert.Equal(positionOf(d.dinoPos), d.dinoObject.transform.position);
            Assert.Equal(100, d.dinoObject.GetComponent<HPBar>().getHPBarValue());
        }
        Assert.Contains("PowerIcon: image power8", EngineHost.screenText());
        Assert.Equal("60", text("InvtStoneCountText"));
        Assert.Equal(Globals.myPlayerName + "\n 0  |  0", text("MyPlayerInfoText"));
        Assert.StartsWith("PLAYER", Globals.myPlayerName);
        Assert.Equal("ANDROID\n0  |  0", text("OpPlayerInfoText"));
        Assert.True(Globals.bannerView.visible);
        // The compass stays closed at the start and opens within five seconds.
        Assert.False(gm.compassUI.enabled);
        seconds(5);
        Assert.True(gm.compassUI.enabled);
        Assert.Equal("0_empty", stone(7));
    }

    [Fact]
    public void aSpinWithOneResultActsAtOnceAndWithNoneEndsTheTurn()
    {
        start();
        GameManager gm = startSingleMatch();
        spinTo(0, "2_move");
        seconds(2);
        // Only one own piece could move in direction 0, so it moves at once without cursors. Piece
        // 2 ends on 4, and RunningDinos now holds it under key 4.
        Assert.Equal(positionOf(4), piece("2_my").transform.position);
        Assert.True(gm.RunningDinos[4].myDinoFlag);
        seconds(6);
        Assert.True(gm.compassUI.enabled);
        // 4 -> 1 is taken: nothing to do, so the turn goes to the computer
        spinTo(5, "2_move");
        // The turn ends at once, with no wait for the timer.
        Assert.False(gm.compassUI.enabled);
        Assert.False(Globals.g_MyTurnFlag);
        Assert.Equal(positionOf(4), piece("2_my").transform.position);
    }

    [Fact]
    public void aSpinWithSeveralResultsShowsCursorsAndATouchActs()
    {
        start();
        GameManager gm = startOnBoard((1, 2, 100, true), (3, 6, 100, true), (2, 11, 100, false));
        spinTo(0, "2_move");
        // Two own pieces can move in direction 0, so one cursor appears per move, named after its
        // from and to positions.
        Assert.Equal(new[] { "Move_2_to_4", "Move_6_to_8" }, piece("GroundCursors").GetComponentsInChildren<GroundCursor>().Select(c => c.name).ToArray());
        EngineHost.touch("Move_6_to_8");
        seconds(3);
        // Only the touched piece moves, and the other stays on 2.
        Assert.Equal(positionOf(8), piece("3_my").transform.position);
        Assert.Equal(positionOf(2), piece("1_my").transform.position);
        // The cursors are removed after the touch.
        Assert.Empty(piece("GroundCursors").GetComponentsInChildren<GroundCursor>());
        Assert.Empty(EngineHost.errors);
    }

    [Fact]
    public void attackRemovesAPieceAtZeroAndMagicFromSixBurns()
    {
        start();
        GameManager gm = startOnBoard((1, 5, 100, true), (6, 6, 100, true), (2, 8, 50, false), (9, 10, 100, false));
        // 70 attack against 30 defence: 55 damage takes the 50 left
        spinTo(1, "1_attack");
        seconds(4);
        Assert.Null(piece("2_op"));
        // The beaten piece leaves both the scene and RunningDinos, and the attacker stays on its
        // own square.
        Assert.False(gm.RunningDinos.ContainsKey(8));
        Assert.Equal(positionOf(5), piece("1_my").transform.position);
        // the computer's last piece steps to 8, then the turn comes back
        seconds(6);
        Assert.True(gm.compassUI.enabled);
        // The magic comes from the piece on 6 and shows a firework. 60 − 10 / 2 = 55 damage takes
        // 100 HP down to 45.
        spinTo(3, "3_magic");
        Assert.NotNull(piece("FireWork(Clone)"));
        seconds(4);
        // 60 magic against 10 defence
        Assert.Equal(45, piece("9_op").GetComponent<HPBar>().getHPBarValue());
    }

    [Fact]
    public void passAndTheTurnTimerGiveBackPlacedStonesAndEndTheTurn()
    {
        start();
        GameManager gm = startSingleMatch();
        setStone(0, "1_attack");
        setStone(1, "1_attack");
        // Two placed stones take the count from 60 to 58.
        Assert.Equal("58", text("InvtStoneCountText"));
        click("PassButton");
        // a second tap while the compass closes does nothing
        click("PassButton");
        // Returning the two stones brings the count to 60, and the +3 shown on the label makes up
        // the rest to 63.
        Assert.Equal("63", text("InvtStoneCountText"));
        Assert.Equal("+3", piece("StoneCountText").GetComponentInChildren<PointLabelEffect>().GetComponent<Text>().text);
        Assert.False(Globals.g_MyTurnFlag);
        seconds(6);
        Assert.True(gm.compassUI.enabled);
        setStone(2, "2_move");
        seconds(30);
        // The stone placed on slot 2 was charged and then given back when the timer ran out, so
        // the count is 63 again.
        Assert.Equal("63", text("InvtStoneCountText"));
        Assert.False(Globals.g_MyTurnFlag);
    }

    [Fact]
    public void theComputerPlaysItsTurnAndHandsBackAfterThreeSeconds()
    {
        start();
        GameManager gm = startSingleMatch();
        click("PassButton");
        seconds(3);
        // Within three seconds the computer's piece 2 moves from 9 to 8, and the recorded position
        // is 9, the square it started from.
        Assert.Equal(positionOf(8), piece("2_op").transform.position);
        Assert.Equal(9, Globals.g_ComActionDinoIndex);
        seconds(2);
        Assert.False(gm.compassUI.enabled);
        seconds(1.2f);
        // Five seconds after the pass the compass is still closed; by 6.2 seconds it is open.
        Assert.True(gm.compassUI.enabled);
    }

    [Fact]
    public void surrenderEndsPlaySavesTheRecordAndReplayOrExitFollow()
    {
        // Both start calls share one temporary prefs file, so the saved record survives the
        // restart.
        string prefs = System.IO.Path.GetTempFileName();
        start(prefs);
        startSingleMatch();
        click("SurrenderButton");
        click("PopupFirstButton");
        Assert.Equal(("YOU LOSE", "REPLAY", "EXIT"), (text("PopupTitle"), text("PopupFirstButtonLabel"), text("PopupSecondButtonLabel")));
        // the turn timer no longer ends the turn behind the popup
        seconds(Globals.MAX_TURN_TIMER_COUNT + 1);
        // It is still the player's turn although the turn timer has run out.
        Assert.True(Globals.g_MyTurnFlag);
        click("PopupFirstButton");
        Assert.Equal("Play", scene);
        seconds(1);
        // Replay reloads Play with both full teams back in their starting order.
        Assert.Equal(new[] { "1_my", "2_my", "3_my", "2_op", "5_op", "8_op" }, piece("DinoModels").GetComponentsInChildren<DinoAction>().Select(d => d.name).ToArray());
        // The surrender is saved as a loss.
        Assert.Equal(Globals.myPlayerName + "\n 0  |  1", text("MyPlayerInfoText"));
        click("SurrenderButton");
        click("PopupFirstButton");
        click("PopupSecondButton");
        Assert.Equal("Title", scene);
        // Exit returns to Title and hides the banner.
        Assert.False(Globals.bannerView.visible);

        start(prefs);
        startSingleMatch();
        // The second surrender was saved too, so a new run with the same prefs file shows two
        // losses.
        Assert.EndsWith("\n 0  |  2", text("MyPlayerInfoText"));
        Assert.Empty(EngineHost.errors);
    }

    [Fact]
    public void escapeOrSurrenderAsksToQuitAndEscapeElsewhereReturnsToTitle()
    {
        start();
        GameManager gm = startSingleMatch();
        EngineHost.key(KeyCode.Escape);
        EngineHost.step(2);
        Assert.Equal(("Quit Game ?", "YES", "NO"), (text("PopupTitle"), text("PopupFirstButtonLabel"), text("PopupSecondButtonLabel")));
        click("PopupSecondButton");
        // Answering NO closes the popup, and play goes on with no loss recorded.
        Assert.False(gm.popUpUI.enabled);
        Assert.True(Globals.g_PlayOnFlag);
        Assert.Equal(0, Globals.myLoseCount);

        start();
        toSelection();
        EngineHost.key(KeyCode.Escape);
        EngineHost.step(2);
        // Escape on the selection screen returns to Title, and so does Escape on the mode select
        // screen after StartButton.
        Assert.Equal("Title", scene);
        click("StartButton");
        EngineHost.key(KeyCode.Escape);
        EngineHost.step(2);
        Assert.Equal("Title", scene);
    }

    [Fact]
    public void theFpsCountIsDrawnAndHpBarsFollowTheirPieces()
    {
        start();
        startSingleMatch();
        // The frame counter is drawn as "60".
        Assert.Contains("gui \"60\"", EngineHost.screenText());
        // The slider is a private field, so it is read through reflection.
        GameObject bar = (GameObject)typeof(HPBar).GetField("dinoSlider", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(piece("2_my").GetComponent<HPBar>());
        Vector3 before = bar.transform.position;
        spinTo(0, "2_move");
        seconds(2);
        Vector3 expected = Camera.main.WorldToScreenPoint(positionOf(4));
        Assert.NotEqual(before, bar.transform.position);
        // The bar sits at the piece's screen position, raised by Screen.height / 15 (whole-number
        // division), with z set to 0.
        Assert.Equal(new Vector3(expected.x, expected.y + Screen.height / 15, 0), bar.transform.position);
    }
}
