// The start: does the engine's part. It registers the scene builders, loads scene_loading and runs
// frames in real time until stopped, or for --seconds N. --data DIR sets Application.persistentDataPath.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        double seconds = double.MaxValue;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--seconds")
            {
                seconds = double.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (args[i] == "--data")
            {
                Application.persistentDataPath = System.IO.Path.GetFullPath(args[i + 1]);
            }
        }
        Scenes.Register();
        Engine.LoadScene("scene_loading");
        var clock = Stopwatch.StartNew();
        double last = 0;
        while (clock.Elapsed.TotalSeconds < seconds)
        {
            Thread.Sleep(16);
            double now = clock.Elapsed.TotalSeconds;
            Engine.Step((float)(now - last));
            last = now;
        }
    }
}
