/*
 * Plays this process's game against BareClient connections to the in-process server, each speaking
 * for the other player by sending MSG: strings through ReceiveMessageRPC and reading the game's
 * replies with nextMessage, which discards any earlier message that lacks the prefix. Setup goes
 * through toLobby, hostFor, joinAsClient or hostMatch, which restart the game with start() unless
 * fresh is false. Waits are counted in game frames by until and seconds, not wall time. The tests
 * share the static server, Globals and the engine host, so they rely on GameDriver's assembly
 * attribute running them one at a time.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameDriver;
using static MultiDriver;

// The multiplayer jobs: this process's game against a bare client of the server stand-in.
public class MultiplayerTests
{
    [Fact]
    public void multiPlayShowsEachRoomsStateAndPagesThePanelsWithDebugLines()
    {
        // Client a waits alone in room 1, while b and c fill room 2; room 3 is never created.
        using (BareClient a = new BareClient(), b = new BareClient(), c = new BareClient())
        {
            a.createRoom(1);
            b.createRoom(2);
            c.joinRoom(2);
            toLobby();
            // The room list can reach the lobby after toLobby returns, so it is polled for up to 3
            // s of game time.
            Assert.True(until(() => find<Image>("Room2").sprite?.name == "2_full", 3));
            Assert.Equal(("1_waiting", "0_empty"), (find<Image>("Room1").sprite.name, find<Image>("Room3").sprite.name));
            Assert.False(find<Button>("Room2").interactable);
            // Closing c's socket takes it out of room 2, which the lobby should then show as
            // waiting and clickable again.
            c.Dispose();
            Assert.True(until(() => find<Image>("Room2").sprite?.name == "1_waiting", 3));
            Assert.True(find<Button>("Room2").interactable);
            // Two rooms exist, since room 3 was never created.
            Assert.Contains("RoomList Count : 2", text("MultiDebugText"));
            string screen = EngineHost.screenText();
            Assert.Contains("gui \"JoinedLobby\"", screen);
            // The first page shows Room1 and not Room26; the right button swaps which one is
            // shown, and the left one brings Room1 back.
            Assert.True(screen.Contains("Room1:") && !screen.Contains("Room26:"));
            click("RoomPanelRightButton");
            screen = EngineHost.screenText();
            Assert.True(!screen.Contains("Room1:") && screen.Contains("Room26:"));
            click("RoomPanelLeftButton");
            Assert.Contains("Room1:", EngineHost.screenText());
        }
    }

    [Fact]
    public void theSecondJoinsAsClientAndStopsAskingAfterThirtySeconds()
    {
        using (BareClient other = new BareClient())
        {
            // the room is picked after the first thirty seconds in the lobby
            joinAsClient(other, 6, lobbySeconds: 31);
            // The game joined a room rather than creating it, so it is neither master client nor
            // server.
            Assert.False(PhotonNetwork.isMasterClient || Globals.g_ServerFlag);
            // Together with the 31 s before the click, this lets the asking window pass; the
            // requests sent in it are drained, and none may follow in the next 4 s.
            until(() => false, 29);
            while (other.received.TryTake(out _)) { }
            Assert.False(until(() => other.received.Count > 0, 4));
            // A late answer still moves the client to the Manage screen.
            other.rpc("Others", "MSG:CONNECT_RESPONSE");
            Assert.True(until(() => scene == "Manage", 2));
        }
    }

    [Fact]
    public void teamsAreSentAndTheHostMovesFirstOnlyWhenItConfirmedFirst()
    {
        using (BareClient other = new BareClient())
        {
            hostFor(other, 7);
            Assert.True(PhotonNetwork.isMasterClient && Globals.g_ServerFlag);
            // The four-stone mode is not offered on the host's Manage screen.
            Assert.False(find<Toggle>("FourStoneToggle").enabled);
            pickAndGo();
            // Each DINOINFO is laid out as in playerInfo: dinosaur, hp, position, so
            // DINOINFO_0_1_100_1_0_0 is dinosaur 1 at 100 hp on position 1.
            Assert.Equal("MSG:PLAYER_INFO:PLAYERNAME_" + Globals.myPlayerName + ":WIN_0:LOSE_0:DINOINFO_0_1_100_1_0_0:DINOINFO_0_2_100_2_0_0:DINOINFO_0_3_100_3_0_0:",
                other.nextMessage("MSG:PLAYER_INFO"));
            other.rpc("MasterClient", playerInfo((4, 9, 100), (5, 10, 100), (6, 11, 100)));
            Assert.True(until(() => scene == "Play", 2));
            seconds(5.1f);
            Assert.True(game.compassUI.enabled);
            // Name, wins and losses come from playerInfo's PLAYERNAME_BARE, WIN_4 and LOSE_2.
            Assert.Equal("BARE\n4  |  2", text("OpPlayerInfoText"));
        }
        using (BareClient other = new BareClient())
        {
            hostFor(other, 8);
            // Here the other's team arrives before the host picks, so the other confirmed first,
            // and the host hands it the first turn instead of opening its own compass.
            other.rpc("MasterClient", playerInfo((4, 9, 100), (5, 10, 100), (6, 11, 100)));
            until(() => Globals.opPlayerName == "BARE", 2);
            pickAndGo();
            Assert.True(until(() => scene == "Play", 2));
            other.nextMessage("MSG:START_TURN", 6);
            Assert.False(game.compassUI.enabled);
        }
    }

    [Fact]
    public void aMatchFromTitleForgetsTheLastOpponentSoTheHostConfirmingFirstMovesFirst()
    {
        using (BareClient other = new BareClient())
        {
            hostFor(other, 13);
            other.rpc("MasterClient", playerInfo((4, 9, 100), (5, 10, 100), (6, 11, 100)));
            Assert.True(until(() => Globals.opPlayerName == "BARE", 2));
            // Escape must lead to Title, since hostFor with fresh false starts by clicking
            // StartButton there.
            EngineHost.key(KeyCode.Escape);
            EngineHost.step(2);
        }
        using (BareClient other = new BareClient())
        {
            hostFor(other, 14, false);
            // The host confirms before the new opponent's team arrives, so BARE remembered from
            // room 13 must not count as having confirmed first.
            pickAndGo();
            other.rpc("MasterClient", playerInfo((4, 9, 100), (5, 10, 100), (6, 11, 100)));
            Assert.True(until(() => scene == "Play", 2));
            seconds(5.1f);
            Assert.True(game.compassUI.enabled);
        }
    }

    [Fact]
    public void theHostsActionsAreAcknowledgedTurnsPassAndTheHostEndsTheGame()
    {
        using (BareClient other = new BareClient())
        {
            // The other's three pieces have only 10 hp each, so three attacks end the game.
            hostMatch(other, 9, (9, 4, 10), (8, 5, 10), (7, 7, 10));
            Globals.g_DiffcultyStoneCount = DiffcultyEnum.EIGHT_STONE_MODE;
            // Each pass makes one host attack; for 5 and 7 the other then takes a turn moving that
            // piece to 4, and 0 marks the last pass, which breaks after the acknowledgement.
            foreach (int next in new[] { 5, 7, 0 })
            {
                spinTo(1, "1_attack");
                Assert.Equal("MSG:PLAY_CONTENT:1:1:4:0:0", other.nextMessage("MSG:PLAY_CONTENT"));
                // Attacking leaves the host's piece on position 1.
                Assert.Equal(positionOf(1), piece("1_my").transform.position);
                other.rpc("MasterClient", "MSG:PLAY_CONT_ACK:1:1:4:0");
                if (next == 0) break;
                other.nextMessage("MSG:START_TURN", 6);
                other.rpc("MasterClient", "MSG:PLAY_CONTENT:2:" + next + ":4:0:0");
                Assert.Equal("MSG:PLAY_CONT_ACK:2:" + next + ":4:0", other.nextMessage("MSG:PLAY_CONT_ACK"));
                // Game time for the other's move to play out before its turn ends.
                seconds(2.5f);
                other.rpc("MasterClient", "MSG:END_TURN");
                Assert.True(until(() => game.compassUI.enabled, 2));
            }
            Assert.Equal("MSG:END_GAME:1", other.nextMessage("MSG:END_GAME", 6));
            Assert.Equal(("YOU WIN", 1), (text("PopupTitle"), SaveInfo.getSavedWinCount()));
            // The debug panel logs each received message.
            Assert.Contains("[ReceiveMessageRPC] msg : MSG:END_TURN", text("PlayDebugText"));
        }
    }

    [Fact]
    public void theClientSeesTheBoardTurnedUsesItsOwnCompassAndTakesTheHostsEnd()
    {
        using (BareClient other = new BareClient())
        {
            // after a single match surrendered in the player's own turn
            start();
            // The surrender is kept, since joinAsClient below passes fresh as false.
            startSingleMatch();
            click("SurrenderButton");
            click("PopupFirstButton");
            click("PopupSecondButton");
            joinAsClient(other, 10, false);
            other.rpc("Others", "MSG:CONNECT_RESPONSE");
            Assert.True(until(() => scene == "Manage", 2));
            EngineHost.step(2);
            pickAndGo();
            // After that surrendered match the client's first dinosaur is sent on position 9
            // (dinosaur 1, 100 hp).
            Assert.Contains("DINOINFO_0_1_100_9_0_0", other.nextMessage("MSG:PLAYER_INFO"));
            other.rpc("Others", playerInfo((4, 1, 100), (5, 2, 100), (6, 3, 100)));
            Assert.True(until(() => scene == "Play", 2));
            seconds(1);
            // The client's camera sits far to the negative x side, which the test name calls the
            // board turned.
            Assert.True(Camera.main.transform.position.x < -100);
            // the host's move is acknowledged and no turn is handed back for it
            other.rpc("Others", "MSG:PLAY_CONTENT:2:3:4:0:0");
            other.nextMessage("MSG:PLAY_CONT_ACK");
            // No END_TURN or other reply follows the acknowledgement within 4 s.
            Assert.False(until(() => other.received.Count > 0, 4));
            other.rpc("Others", "MSG:START_TURN");
            Globals.g_DiffcultyStoneCount = DiffcultyEnum.EIGHT_STONE_MODE;
            until(() => game.compassUI.enabled, 2);
            // on the client's table direction 0 takes 10 to 8
            spinTo(0, "2_move");
            // The move is reported as piece 2 going from 10 to 8.
            Assert.Equal("MSG:PLAY_CONTENT:2:10:8:0:0", other.nextMessage("MSG:PLAY_CONTENT"));
            other.rpc("Others", "MSG:PLAY_CONT_ACK:2:10:8:0");
            // The client ends its own turn once its move is acknowledged.
            other.nextMessage("MSG:END_TURN", 4);
            Assert.Equal(positionOf(8), piece("2_my").transform.position);
            other.rpc("Others", "MSG:END_GAME:1");
            Assert.True(until(() => game.popUpUI.enabled, 2));
            // The record file was empty at start(), so a lose count of 2 also counts the
            // surrendered single match.
            Assert.Equal(("YOU LOSE", 2), (text("PopupTitle"), SaveInfo.getSavedLoseCount()));
        }
    }

    [Fact]
    public void whenTheOtherLeavesTheGameStopsAndOkOrEscapeCloseTheNetwork()
    {
        using (BareClient other = new BareClient())
        {
            // Leaving the using block closes the other's socket mid-match.
            hostMatch(other, 11, (4, 9, 100), (5, 10, 100), (6, 11, 100));
        }
        Assert.True(until(() => game.popUpUI.enabled, 5));
        Assert.Equal(("GAME STOPPED", "OK"), (text("PopupTitle"), text("PopupFirstButtonLabel")));
        click("PopupFirstButton");
        Assert.Equal("Title", scene);
        Assert.False(PhotonNetwork.connected);
        // OK also removes the NetworkManager object.
        Assert.Null(piece("NetworkManager"));

        // Escape from a fresh lobby also returns to Title and disconnects.
        toLobby();
        EngineHost.key(KeyCode.Escape);
        EngineHost.step(2);
        Assert.Equal("Title", scene);
        Assert.False(PhotonNetwork.connected);
    }

    [Fact]
    public void malformedFieldsAreSkippedAndEachMessageHasItsEffect()
    {
        using (BareClient other = new BareClient())
        {
            hostFor(other, 12);
            // WIN_x is not a number and the first DINOINFO has too few fields; both are skipped
            // while LOSE_3 and the full DINOINFO still apply.
            other.rpc("MasterClient", "MSG:PLAYER_INFO:PLAYERNAME_BARE:WIN_x:LOSE_3:DINOINFO_0_1_100:DINOINFO_0_2_100_10_0_0:");
            other.rpc("MasterClient", "MSG:HEARTBEAT");
            other.rpc("MasterClient", "MSG:START_TURN");
            other.rpc("MasterClient", "MSG:PLAY_CONTENT:2:x:4");
            other.rpc("MasterClient", "MSG:END_GAME:x");
            // HEARTBEAT raises the counter; the wait gives the later messages time to be handled.
            until(() => Globals.g_heartBeatCounter > 0, 2);
            seconds(1);
            Assert.Equal(("BARE", 0, 3), (Globals.opPlayerName, Globals.opWinCount, Globals.opLoseCount));
            // The host has not picked yet, so the only entry is the opponent's one valid piece on
            // 10.
            Assert.Equal(new[] { 10 }, Globals.playerDinoList.Select(d => d.dinoPos).ToArray());
            Assert.False(Globals.g_MyTurnFlag);
            // Neither the malformed PLAY_CONTENT nor the malformed END_GAME draws any reply.
            Assert.DoesNotContain(other.received, m => (string)m["op"] == "rpc");
            other.rpc("MasterClient", "MSG:END_TURN");
            // END_TURN, unlike the START_TURN sent earlier, gives the host its turn.
            Assert.True(until(() => Globals.g_MyTurnFlag, 2));
        }
    }
}
