// Stand-in for the Photon Cloud service as a process: serves PhotonCloudServer on 127.0.0.1
// (port from args[0], env PHOTON_PORT or 5055) until stdin closes or Ctrl-C.
using System;
using System.Threading;

static class Program
{
    static void Main(string[] args)
    {
        string text = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("PHOTON_PORT");
        PhotonCloudServer server = new PhotonCloudServer(string.IsNullOrEmpty(text) ? 5055 : int.Parse(text));
        server.start();
        Console.WriteLine("listening on 127.0.0.1:" + server.port);
        ManualResetEventSlim done = new ManualResetEventSlim();
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
        new Thread(() => { while (Console.In.ReadLine() != null) { } done.Set(); }) { IsBackground = true }.Start();
        done.Wait();
        server.stop();
    }
}
