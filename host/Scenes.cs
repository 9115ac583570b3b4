using System;
using System.IO;
using UnityEngine;

/// <summary>
/// What the scene files hold in Unity: the root objects that carry the game's scripts, with the array
/// sizes they index. Everything else is a blank placeholder that the engine stand-in fills in.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        string root = AppContext.BaseDirectory;
        while (root != null && !File.Exists(Path.Combine(root, "src", "Game.csproj")))
        {
            root = Path.GetDirectoryName(root);
        }
        if (root != null)
        {
            Engine.resourcesPath = Path.Combine(root, "Resources");
        }
        Engine.RegisterScene("scene_loading", () => new GameObject("Loading").AddComponent<Loading>());
        Engine.RegisterScene("scene_game", () => Engine.Spawn(Path.Combine(root, "host", "scenes", "scene_game.json")));
    }
}
