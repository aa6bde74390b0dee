// Test helper: a fresh game built with the example's own scene code, its PlayerPrefs in a file of its own.
using System;
using System.IO;
using System.Reflection;
using Main.Game;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Game
{
    public Host Host { get; private set; }
    public StringWriter Log { get; } = new StringWriter();
    public string PrefsPath { get; }

    public Game(string prefsPath = null)
    {
        // One file per game keeps tests from sharing saves; Restart passes the same path back.
        PrefsPath = prefsPath ?? Path.Combine(Path.GetTempPath(), "oneline-test-" + Guid.NewGuid().ToString("N") + ".json");
        // All game output goes to Log, which the tests read; Console is process-wide, so one game
        // at a time.
        Console.SetOut(Log);
        EngineLoop.Reset();
        // Set before Reload, or PlayerPrefs would still read the previous file.
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", PrefsPath);
        PlayerPrefs.Reload();
        ResetStatics();
    }

    // Builds the scene and runs its first frame, as the example's start does.
    public Game Start()
    {
        Host = new Host(Path.Combine(AppContext.BaseDirectory, "data"), Log);
        return this;
    }

    // Saves and starts the game again on the same PlayerPrefs file.
    public Game Restart()
    {
        // Quit first, so the saves are in the file before the new game loads it.
        Host.Quit();
        return new Game(PrefsPath).Start();
    }

    public Game Run(params string[] commands)
    {
        foreach (var command in commands)
        {
            Host.Execute(command);
        }
        return this;
    }

    public string Screen => Host.Screen();

    // The game keeps its saves and flags in statics, as a fresh process would not.
    static void ResetStatics()
    {
        foreach (var type in new[] { typeof(ItemPersistanceInfo), typeof(StageClearPersistanceInfo), typeof(MetricsPersistanceInfo), typeof(ApplicationPersistanceInfo), typeof(TimerFlag), typeof(Main.Data.SaveData) })
        {
            foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            {
                // Readonly and const fields cannot be set this way.
                if (!field.IsInitOnly && !field.IsLiteral)
                {
                    field.SetValue(null, null);
                }
            }
        }
        typeof(StageFinishCommand).GetField("clearScreenImpressionCount", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
        AdSwitcher.HasRemoveAdsItem = false;
        AdSwitcher.EnableInterstitial = true;
        AdSwitcher.EnableResumeInterstitial = false;
        SceneData.EnableIncentiveReview = false;
    }
}
