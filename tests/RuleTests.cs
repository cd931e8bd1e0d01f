/*
 * Tests game rules in two ways: by calling GameManager's private methods through reflection, and
 * by playing short scenarios with the GameDriver helpers imported through using static. The
 * compass test checks that the destination lookup agrees with the neighbour list for every board
 * position, in both directions and for both single play and a client. The scenario tests check
 * stone costs, the damage rule, the end of the game with its saved win and lose counts, and the
 * order in which the computer's pieces act.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using static GameDriver;

// The rules the single-player jobs rest on.
public class RuleTests
{
    /// <summary>
    /// The method name is looked up as a string, so renaming the private method only fails at run
    /// time. GetMethod returns null for an unknown name, and an exception thrown inside the method
    /// arrives wrapped in a TargetInvocationException.
    /// </summary>
    static int call(GameManager gm, string method, params object[] args)
    {
        return (int)typeof(GameManager).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(gm, args);
    }

    [Fact]
    public void compassDestinationsAreNeighboursBothWaysAndTheClientSeesTheBoardTurned()
    {
        GameManager gm = new GameManager();
        // Before each lookup the lambda sets g_MultiModeFlag to the client argument and clears
        // g_ServerFlag, so false means single play and true means a multiplayer client.
        Func<bool, int, int, int> dest = (client, from, dir) =>
        {
            Globals.g_MultiModeFlag = client;
            Globals.g_ServerFlag = false;
            return call(gm, "getDestPosIndexWithPathNumber", from, dir);
        };
        for (int from = 1; from <= Globals.MAX_POSITION_COUNT; from++)
        {
            List<int> neighbours = new List<int>();
            typeof(GameManager).GetMethod("getNeighborPosList", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(gm, new object[] { from, neighbours });
            List<int> reached = new List<int>();
            for (int dir = 0; dir < Globals.MAX_PATH_BUTTON_COUNT; dir++)
            {
                int to = dest(false, from, dir);
                // (dir + 4) % 8 is the opposite compass direction, for example 1 → 5 and 6 → 2. A
                // client asking in the opposite direction must get the same square, which means
                // the client sees the board turned half a turn.
                Assert.Equal(to, dest(true, from, (dir + 4) % 8));
                // 0 means the compass leads nowhere in that direction, so there is no way back to
                // check.
                if (to == 0) continue;
                reached.Add(to);
                // Stepping back from the reached square in the opposite direction must land on the
                // start, so every link works both ways.
                Assert.Equal(from, dest(false, to, (dir + 4) % 8));
            }
            reached.Sort();
            neighbours.Sort();
            // After sorting, the reached squares must equal the neighbour list exactly, so a
            // neighbour missing from the compass fails the test.
            Assert.Equal(neighbours, reached);
        }
    }

    [Fact]
    public void stonesCostOneEachUpToTheLimitWithMagicOnlyFromSixAndNeverAllNoUse()
    {
        start();
        startSingleMatch("SixStoneToggle");
        click("PathButton0");
        click("PathButton0");
        // Two taps on the same slot move it on to the move stone, yet the count drops only from 60
        // to 59, so changing a placed stone is not charged again.
        Assert.Equal(("2_move", "59"), (stone(0), text("InvtStoneCountText")));
        // no own piece at 6: magic is passed over
        click("PathButton0");
        Assert.Equal("4_nouse", stone(0));
        for (int d = 1; d < 6; d++) click("PathButton" + d);
        // Each of slots 1 to 5 costs one stone: 59 − 5 = 54.
        Assert.Equal("54", text("InvtStoneCountText"));
        click("PathButton6");
        // Six stones are already placed under the six-stone setting, so a tap on a new slot leaves
        // it empty and charges nothing.
        Assert.Equal(("0_empty", "54"), (stone(6), text("InvtStoneCountText")));

        start();
        startSingleMatch();
        for (int d = 0; d < 7; d++) setStone(d, "4_nouse");
        setStone(7, "2_move");
        click("PathButton7");
        // With slots 0 to 6 all set to no-use, tapping slot 7 clears it instead of turning it to
        // no-use as well.
        Assert.Equal(("0_empty", "53"), (stone(7), text("InvtStoneCountText")));
    }

    [Fact]
    public void damageIsAttackLessHalfDefenceAndTheLastPieceEndsTheGame()
    {
        // 20 attack against 50 defence does nothing
        start();
        // Each tuple reads as piece number, board position, HP and whether the piece is the
        // player's. The piece names such as 7_op and the later position checks bear this out.
        GameManager gm = startOnBoard((5, 5, 100, true), (7, 8, 100, false));
        spinTo(1, "1_attack");
        seconds(4);
        // Damage is 20 − 50 / 2, which is below zero, so the HP stays at 100.
        Assert.Equal(100, piece("7_op").GetComponent<HPBar>().getHPBarValue());

        start();
        // Piece 1 attacks with 70 against piece 9's defence of 10: 70 − 5 = 65 damage, which takes
        // exactly the 65 HP of the computer's only piece.
        startOnBoard((1, 5, 100, true), (9, 8, 65, false));
        spinTo(1, "1_attack");
        seconds(4);
        Assert.Equal(("YOU WIN", "REPLAY"), (text("PopupTitle"), text("PopupFirstButtonLabel")));
        Assert.Equal((1, 0), (SaveInfo.getSavedWinCount(), SaveInfo.getSavedLoseCount()));
        // The saved win shows in the player's info line as " 1  |  0".
        Assert.Equal(Globals.myPlayerName + "\n 1  |  0", text("MyPlayerInfoText"));

        start();
        // This is the reverse case: after the pass, the computer's piece 1 deals the same 65
        // damage to the player's only piece.
        startOnBoard((9, 5, 65, true), (1, 8, 100, false));
        click("PassButton");
        seconds(4.5f);
        Assert.Equal("YOU LOSE", text("PopupTitle"));
        Assert.Equal(1, SaveInfo.getSavedLoseCount());
        // The run must have collected no errors.
        Assert.Empty(EngineHost.errors);
    }

    [Fact]
    public void theComputerAttacksBeforeItMovesStartingAfterTheLastPieceThatActed()
    {
        start();
        startOnBoard((1, 11, 100, true), (2, 9, 100, false), (5, 10, 100, false));
        click("PassButton");
        seconds(4.5f);
        // The player's piece lost HP while the computer's piece 2 is still on 9. This shows that
        // the piece on 10 attacked, and that this position was recorded as the last one to act.
        Assert.Equal(90, piece("1_my").GetComponent<HPBar>().getHPBarValue());
        Assert.Equal(positionOf(9), piece("2_op").transform.position);
        Assert.Equal(10, Globals.g_ComActionDinoIndex);

        start();
        startOnBoard((1, 5, 100, true), (3, 11, 100, true), (2, 8, 100, false), (5, 10, 100, false));
        // Because position 8 is marked as the last to act, the piece on 10 acts next. It hits
        // piece 3 on 11 and leaves piece 1 on 5 untouched.
        Globals.g_ComActionDinoIndex = 8;
        click("PassButton");
        seconds(4.5f);
        Assert.Equal((100, 90), (piece("1_my").GetComponent<HPBar>().getHPBarValue(), piece("3_my").GetComponent<HPBar>().getHPBarValue()));

        // a piece on the player's side has nowhere it wants to go: the turn comes straight back
        start();
        GameManager gm = startOnBoard((1, 11, 100, true), (2, 3, 100, false));
        click("PassButton");
        seconds(4);
        // The compass is open again and the computer's piece has not moved off 3.
        Assert.True(gm.compassUI.enabled);
        Assert.Equal(positionOf(3), piece("2_op").transform.position);
    }
}
