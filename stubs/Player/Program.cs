// Stand-in for the Unity player: registers the game's scenes and prefabs, loads IntroScene (or the
// scene that --scene NAME names, as the editor plays the open scene) and runs frames, printing the log. With --seconds N it stops after N seconds and prints the active
// objects with their texts (the screen).
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        float seconds = -1f;
        string scene = "IntroScene";
        for (int i = 0; i < args.Length - 1; ++i)
            if (args[i] == "--seconds")
                seconds = float.Parse(args[i + 1], CultureInfo.InvariantCulture);
            else if (args[i] == "--scene")
                scene = args[i + 1];

        GameRegistry.RegisterAll();
        Engine.LoadScene(scene);
        if (seconds < 0f)
            Engine.RunUntil(() => Application.IsQuitRequested, float.MaxValue);
        else
            Engine.RunUntil(() => Application.IsQuitRequested, seconds);
        PlayerPrefs.Save();

        if (seconds >= 0f)
        {
            Console.WriteLine("---- screen ----");
            Console.Write(Engine.DumpScreen());
        }
        return 0;
    }
}
