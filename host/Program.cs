// The example that plays Unity's part: registers the scenes, loads Title and runs the frame loop
// at 60 frames a second of real time, taking one command a line from standard input:
// click NAME, toggle NAME, touch NAME, key escape, wait SECONDS (game time before the next
// command), show (the screen as text), quit. End of input ends it.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main()
    {
        Scenes.register();
        SceneManager.LoadScene("Title");
        BlockingCollection<string> commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            commands.Add("quit");
        }) { IsBackground = true }.Start();

        Stopwatch clock = Stopwatch.StartNew();
        float waitUntil = 0;
        for (long frame = 1; ; frame++)
        {
            bool show = false;
            if (Time.time >= waitUntil && commands.TryTake(out string command))
            {
                string[] words = command.Trim().Split(' ', 2);
                string arg = words.Length > 1 ? words[1].Trim() : string.Empty;
                switch (words[0])
                {
                    case "click": EngineHost.click(arg); break;
                    case "toggle": EngineHost.toggle(arg); break;
                    case "touch": EngineHost.touch(arg); break;
                    case "key": if (arg == "escape") EngineHost.key(KeyCode.Escape); break;
                    case "wait": waitUntil = Time.time + float.Parse(arg, CultureInfo.InvariantCulture); break;
                    case "show": show = true; break;
                    case "quit": return;
                    case "": break;
                    default: Console.WriteLine("unknown command: " + command); break;
                }
            }
            EngineHost.step();
            if (show) Console.Write(screen());
            int ahead = (int)(frame * 1000 / EngineHost.FramesPerSecond - clock.ElapsedMilliseconds);
            if (ahead > 0) Thread.Sleep(ahead);
        }
    }

    // The screen as text, with the ad banner when it shows.
    public static string screen()
    {
        return EngineHost.screenText() + (Globals.bannerView != null && Globals.bannerView.visible ? "banner\n" : string.Empty);
    }
}
