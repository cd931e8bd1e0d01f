// Starts the game afresh through the example's own scene builders and steps frames unpaced.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class GameDriver
{
    // Globals as the program first loads them, taken before any test plays
    static readonly Dictionary<FieldInfo, object> firstGlobals = typeof(Globals).GetFields(BindingFlags.Static | BindingFlags.Public)
        .Where(f => !f.IsLiteral).ToDictionary(f => f, f => f.GetValue(null));

    // A fresh start of the program: no objects, Globals as first loaded, an empty record file.
    public static void start(string prefsFile = null)
    {
        EngineHost.reset();
        foreach (var g in firstGlobals) g.Key.SetValue(null, g.Value);
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefsFile ?? Path.GetTempFileName());
        UnityEngine.Random.InitState(7);
        Scenes.register();
        SceneManager.LoadScene("Title");
        EngineHost.step(2);
    }

    public static void seconds(float s) { EngineHost.step((int)Math.Round(s * EngineHost.FramesPerSecond)); }

    public static void click(string name) { EngineHost.click(name); EngineHost.step(2); }

    public static void toggle(string name) { EngineHost.toggle(name); EngineHost.step(2); }

    public static T find<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }

    public static string text(string name) { return find<Text>(name).text; }

    public static string scene { get { return SceneManager.GetActiveScene().name; } }

    public static GameManager game { get { return find<GameManager>("GameManager"); } }

    // From Title through single play to the selection screen.
    public static void toSelection()
    {
        click("StartButton");
        click("SinglePlayButton");
    }

    // From Title: dinosaurs 1, 2 and 3 picked, the stone toggle given, go, and the 5 s until the
    // player's turn opens the compass.
    public static GameManager startSingleMatch(string stoneToggle = "EightStoneToggle")
    {
        toSelection();
        toggle(stoneToggle);
        for (int i = 0; i < 3; i++)
        {
            toggle("SelectToggle");
            click("NextButton");
        }
        click("GoButton");
        seconds(5.1f);
        return game;
    }

    // Play loaded straight onto a board the test sets: (dinosaur, position, hp, own) each.
    public static GameManager startOnBoard(params (int dino, int pos, int hp, bool mine)[] pieces)
    {
        Globals.playerDinoList = new List<DinoInfo>();
        foreach (var p in pieces)
        {
            Globals.playerDinoList.Add(new DinoInfo { dinoIndex = p.dino, dinoPos = p.pos, dinoHp = p.hp, myDinoFlag = p.mine });
        }
        Globals.g_DiffcultyStoneCount = DiffcultyEnum.EIGHT_STONE_MODE;
        SceneManager.LoadScene("Play");
        seconds(5.1f);
        return game;
    }

    public static string stone(int direction) { return find<Image>("PathButton" + direction).sprite.name; }

    // Clicks a direction round to the stone (a path_image name such as "2_move").
    public static void setStone(int direction, string stoneName)
    {
        for (int i = 0; i < 5 && stone(direction) != stoneName; i++) click("PathButton" + direction);
        Assert.Equal(stoneName, stone(direction));
    }

    // The compass can only stop on this direction: every other one holds a NOUSE stone. Then
    // the spin, and time for the result to show.
    public static void spinTo(int direction, string stoneName)
    {
        setStone(direction, stoneName);
        for (int d = 0; d < Globals.MAX_PATH_BUTTON_COUNT; d++)
        {
            if (d != direction) setStone(d, "4_nouse");
        }
        click("CompassButton");
        // the arrow spins 2 s, draws again every 0.1 s while it stops on NOUSE, then shows 2 s
        for (int i = 0; i < 60 * 30 && game.compassUI.enabled; i++) EngineHost.step();
        EngineHost.step(2);
    }

    public static Vector3 positionOf(int pos) { return Globals.positionArray[pos - 1]; }

    public static GameObject piece(string name) { return GameObject.Find(name); }
}
