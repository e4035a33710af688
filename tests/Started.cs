using System;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;

// The game started as the player starts it, once per run: the host's start scene, then a few
// hundred frames, with the player's stats kept in a fresh folder.
static class Started
{
    static Started()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "GameTests" + Guid.NewGuid());
        UnityPlayer.BuildStartScene();
        for (int i = 0; i < 300; i++) Player.Step();
    }

    public static void Run()
    {
    }
}
