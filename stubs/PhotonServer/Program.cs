// Stand-in for the Photon Cloud service as a process: serves PhotonCloudServer on 127.0.0.1
// (port from args[0], env PHOTON_PORT or 5055) until stdin closes or Ctrl-C.
using System;
using System.Threading;

static class Program
{
    static int Main(string[] args)
    {
        string text = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("PHOTON_PORT");
        int port = 5055;
        if (!string.IsNullOrEmpty(text) && (!int.TryParse(text, out port) || port < 0 || port > 65535))
        {
            Console.Error.WriteLine("bad port: " + text);
            return 2;
        }
        PhotonCloudServer server = new PhotonCloudServer(port);
        server.start();
        Console.WriteLine("listening on 127.0.0.1:" + server.port);
        ManualResetEventSlim done = new ManualResetEventSlim();
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
        new Thread(() => { while (Console.In.ReadLine() != null) { } done.Set(); }) { IsBackground = true }.Start();
        done.Wait();
        server.stop();
        return 0;
    }
}
