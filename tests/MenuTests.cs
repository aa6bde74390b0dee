/*
 * Drives the game from its home screen through the Game helper with text commands (click, wait,
 * drag) and checks what it prints and what its screen dump shows. The areas covered are the sound
 * and vibration toggles, the share, ranking, achievement and shop buttons, the top interstitial,
 * the update gift, the level select pages and buttons, locked-level purchases, stage select and
 * saved progress. Each test begins with new Game(), which resets the statics and points
 * PlayerPrefs at a new temporary file, so tests share no saves. Where saves are set up, that
 * happens between new Game() and Start() so the scene finds them. Restart() quits, then builds a
 * new Game on the same file, which is how the tests check what survives a relaunch.
 */
using System;
using System.IO;
using System.Linq;
using Main.Game;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Plays BASIC LEVEL 1 stage 1 from a fresh install. The first OkButton closes the New World
    /// dialog of the first start, the second closes the stage's tutorial, and the drag is the
    /// stage's closed three-point route, which the last wait gives time to clear.
    /// </summary>
    static readonly string[] PlayFirstStage = { "click StartButton", "click OkButton", "click LEVEL 1", "click Stage1", "wait 1", "click OkButton", "drag -75,0 -75,150 75,-150 -75,0", "wait 5" };

    // What the commands print.
    static string After(Game game, params string[] commands)
    {
        // Remembers how much the log holds, so the substring below is exactly the output of these
        // commands; this relies on nothing in these tests clearing the writer.
        var start = game.Log.ToString().Length;
        game.Run(commands);
        return game.Log.ToString().Substring(start);
    }

    // The clear-count text of a level's button on the level select, with " TROPHY" when its trophy shows.
    static string LevelButton(Game game, string level)
    {
        // The dump is split into lines with any '\r' trimmed, so the EndsWith checks hold on
        // either line ending.
        var lines = game.Screen.Split('\n').Select(line => line.TrimEnd('\r')).ToList();
        // Takes the lines after the button's '/Level: name' line; if there is no such line,
        // FindIndex gives -1 and Skip(0) searches from the top.
        var rest = lines.Skip(lines.FindIndex(line => line.EndsWith("/Level: " + level)) + 1).ToList();
        // The first ClearCount after the label is taken as that button's own, so the dump must
        // list a button's label before its count; First throws when there is none, which fails the
        // test.
        var count = rest.First(line => line.Contains("/ClearCount: "));
        // The trophy is looked for only between the label and that count, so the trophy of the
        // next button down is never picked up.
        var trophy = rest.TakeWhile(line => line != count).Any(line => line.EndsWith("/Trophy/Label: TROPHY"));
        // Keeps the text after the first ': ', e.g. '.../ClearCount: ★     1/2' gives '★     1/2',
        // and a Perfect count with its trophy gives 'Perfect TROPHY'.
        return count.Substring(count.IndexOf(": ") + 2) + (trophy ? " TROPHY" : "");
    }

    // The BGM source first, then the SE sources.
    static AudioSource[] Audio() => SoundManager.Instance.GetComponents<AudioSource>();

    [Fact]
    public void SoundButtonSetsBgmAndSeVolumeAndIsKeptOverRestart()
    {
        // One click turns sound off, and every AudioSource, BGM and SE alike, is expected at
        // volume 0.
        var game = new Game().Start().Run("click SoundButton", "wait 1");
        Assert.Contains("SoundButton/SoundOff/Label: SOUND OFF", game.Screen);
        Assert.All(Audio(), source => Assert.Equal(0f, source.volume));

        // After a restart on the same prefs file the setting is still off, and the BGM source
        // keeps playing at volume 0 rather than being stopped.
        game = game.Restart().Run("wait 1");
        Assert.Contains("SoundButton/SoundOff/Label: SOUND OFF", game.Screen);
        Assert.All(Audio(), source => Assert.Equal(0f, source.volume));
        Assert.True(Audio()[0].isPlaying);

        // Clicking again turns sound back on; the restart after it shows SOUND ON, so the on state
        // is saved as well.
        game.Run("click SoundButton", "click StartButton", "wait 1");
        Assert.All(Audio(), source => Assert.Equal(1f, source.volume));
        game = game.Restart();
        Assert.Contains("SoundButton/SoundOn/Label: SOUND ON", game.Screen);
    }

    [Fact]
    public void FeedbackButtonStopsHapticsAndIsKeptOverRestart()
    {
        var game = new Game().Start();
        game.Run("click FeedbackButton");
        Assert.Contains("FeedbackButton/FeedbackOff/Label: VIBRATION OFF", game.Screen);
        // With vibration off, the GA clear line proves the stage was played to its end, yet no
        // [Haptic] line is printed.
        var played = After(game, PlayFirstStage);
        Assert.Contains("[GA] stage clear_stage 1-1-1", played);
        Assert.DoesNotContain("[Haptic]", played);

        game = game.Restart();
        Assert.Contains("FeedbackButton/FeedbackOff/Label: VIBRATION OFF", game.Screen);
        game.Run("click FeedbackButton");
        Assert.Contains("FeedbackButton/FeedbackOn/Label: VIBRATION ON", game.Screen);
        // After the restart the New World and tutorial dialogs are not shown again, so this list
        // is PlayFirstStage without its two OkButton clicks; with vibration back on, both haptic
        // kinds checked below are printed.
        played = After(game, "click StartButton", "click LEVEL 1", "click Stage1", "wait 1", "drag -75,0 -75,150 75,-150 -75,0", "wait 5");
        Assert.Contains("[Haptic] ImpactMedium", played);
        Assert.Contains("[Haptic] NortificationSuccess", played);
    }

    [Fact]
    public void ShareRankingAchievementsAndShopButtons()
    {
        var game = new Game().Start();
        // The share button prints its message straight away, before any stage is played.
        Assert.Contains("[Share] Can you connect every line in one stroke? Play 1LINE! #1LINE", After(game, "click ShareButton"));
        game.Run(PlayFirstStage);
        game.Run("click HomeButton", "wait 1");
        // RankingButton makes the Social stub print each board's best score, here 1 after one
        // clear. AchievementButton prints each progress; the same 4 appears in PlayTests after one
        // clear of LEVEL 1, where the board shows 10.
        Assert.Contains("[Social] leaderboard oneline.leaderboard.world1: 1", After(game, "click RankingButton"));
        Assert.Contains("[Social] achievement oneline.achievement.world1.level1.clear25: 4", After(game, "click AchievementButton"));

        game.Run("click ShopButton");
        // A fresh install starts with 10 hints, the count that the hint and reward checks in the
        // other tests start from.
        Assert.Contains("Canvas/ShopRoot/HintCount: 10", game.Screen);
        game.Run("click CloseButton");
        Assert.Contains("Canvas/HomeRoot/StartButton [button]", game.Screen);
    }

    [Fact]
    public void StartShowsTheTopInterstitialFromTheSecondStartOn()
    {
        var game = new Game().Start();
        // The first start of a fresh install shows no top interstitial, while the second one,
        // after closing the New World dialog and going home, does. The first start after a restart
        // shows it too.
        Assert.DoesNotContain("interstitial show interstitial_top", After(game, "click StartButton", "wait 1"));
        game.Run("click OkButton", "click CloseButton", "wait 1");
        Assert.Contains("interstitial show interstitial_top", After(game, "click StartButton", "wait 1"));
        Assert.Contains("Canvas/LevelSelectRoot/Title", game.Screen);

        game = game.Restart();
        Assert.Contains("interstitial show interstitial_top", After(game, "click StartButton", "wait 1"));
    }

    [Fact]
    public void VersionUpdateGivesFiveHintsAndTheThanksOncePerVersion()
    {
        var game = new Game().Start();
        // A fresh install has no earlier version in its update history, so no thanks dialog shows.
        Assert.DoesNotContain("Thank You for Updating!", game.Screen);

        game = new Game();
        // new Game() has already reset the statics and the prefs file; the old version is written
        // to the history and saved before Start(), so the scene finds an update on launch.
        ApplicationPersistanceInfo.Instance.AddUpdateHistory("0.9.0");
        ApplicationPersistanceInfo.Instance.Save();
        game.Start();
        Assert.Contains("InfoDialog(Clone)/Title: Thank You for Updating!", game.Screen);
        game.Run("click OkButton", "click ShopButton");
        // The gift is five hints: the shop shows 15 against the fresh 10.
        Assert.Contains("Canvas/ShopRoot/HintCount: 15", game.Screen);

        // On the next launch neither the dialog nor the five hints come again: the count stays at
        // 15.
        game = game.Restart();
        Assert.DoesNotContain("Thank You for Updating!", game.Screen);
        game.Run("click ShopButton");
        Assert.Contains("Canvas/ShopRoot/HintCount: 15", game.Screen);
    }

    [Fact]
    public void LevelSelectPagesChangeTitleClearCountTrophyAndBgm()
    {
        var game = new Game();
        var clears = StageClearPersistanceInfo.Instance;
        // Fills BASIC: 50 clears for LEVEL 1 and 2 for each of the nine other levels, 50 + 9 × 2 =
        // 68, which the BASIC page shows as 68/68 with its all-clear trophy.
        for (var level = 0; level < 10; level++)
        {
            for (var stage = 0; stage < (level == 0 ? 50 : 2); stage++)
            {
                clears.ClearStage(0, level, stage);
            }
        }
        clears.Save();
        game.Start().Run("click StartButton", "click OkButton", "wait 1");
        var screen = game.Screen;
        // The level select opens here on the LUMINOUS page, which has only a PrevButton and none
        // of its 26 stages cleared.
        Assert.Contains("Canvas/LevelSelectRoot/Title: LUMINOUS", screen);
        Assert.Contains("Canvas/LevelSelectRoot/ClearCount: 0/26", screen);
        Assert.DoesNotContain("AllClearTrophy", screen);
        Assert.Contains("Canvas/LevelSelectRoot/PrevButton [button]", screen);
        Assert.DoesNotContain("NextButton", screen);
        // The first AudioSource is the BGM, and its clip follows the page shown.
        Assert.Equal("bgm_luminous_main", Audio()[0].clip.name);

        // PrevButton pages back to BASIC, where a NextButton takes the place of the PrevButton.
        game.Run("click PrevButton", "wait 1");
        screen = game.Screen;
        Assert.Contains("Canvas/LevelSelectRoot/Title: BASIC", screen);
        Assert.Contains("Canvas/LevelSelectRoot/ClearCount: 68/68", screen);
        Assert.Contains("Canvas/LevelSelectRoot/AllClearTrophy/Label: ALL CLEAR", screen);
        Assert.Contains("Canvas/LevelSelectRoot/NextButton [button]", screen);
        Assert.DoesNotContain("PrevButton", screen);
        Assert.Equal("bgm_basic_main", Audio()[0].clip.name);
    }

    [Fact]
    public void LevelButtonsShowClearCountLockedAndPerfect()
    {
        var game = new Game();
        for (var stage = 0; stage < 50; stage++)
        {
            StageClearPersistanceInfo.Instance.ClearStage(0, 0, stage);
        }
        StageClearPersistanceInfo.Instance.ClearStage(0, 1, 0);
        game.Start().Run("click StartButton", "click OkButton");
        // All 50 clears make LEVEL 1 'Perfect' with its trophy, one clear in LEVEL 2 shows as 1/2,
        // LEVEL 3 stays locked, DAWN is open at 0 of 8 and GLOW is locked.
        Assert.Equal("Perfect TROPHY", LevelButton(game, "LEVEL 1"));
        Assert.Equal("★     1/2", LevelButton(game, "LEVEL 2"));
        Assert.Equal("LOCKED", LevelButton(game, "LEVEL 3"));
        Assert.Equal("★     0/8", LevelButton(game, "DAWN"));
        Assert.Equal("LOCKED", LevelButton(game, "GLOW"));
    }

    [Fact]
    public void NewWorldDialogShowsOnlyOnce()
    {
        // The New World dialog comes on the first press of START only; coming back shows it no
        // more, and the restart shows that the seen state is saved.
        var game = new Game().Start().Run("click StartButton");
        Assert.Contains("InfoDialog(Clone)/Title: New World!", game.Screen);
        game.Run("click OkButton", "click CloseButton", "click StartButton");
        Assert.DoesNotContain("New World!", game.Screen);

        game = game.Restart().Run("click StartButton");
        Assert.DoesNotContain("New World!", game.Screen);
    }

    [Fact]
    public void LockedLevelDialogShowsPriceAndPurchaseOrCancelClosesIt()
    {
        // On a fresh install LEVEL 2 is locked, so clicking it opens the locked dialog with its
        // price.
        var game = new Game().Start().Run("click StartButton", "click OkButton", "click PrevButton", "wait 1", "click LEVEL 2");
        var screen = game.Screen;
        Assert.Contains("LockedDialog(Clone)/Title: LOCKED", screen);
        Assert.Contains("LockedDialog(Clone)/Level: LEVEL 2", screen);
        Assert.Contains("LockedDialog(Clone)/PurchaseButton/Price: $0.99", screen);

        Assert.Contains("[IAP] purchase com.example.oneline.level2 unpaid", After(game, "click PurchaseButton", "wait 1"));
        Assert.DoesNotContain("LockedDialog", game.Screen);
        Assert.Equal("LOCKED", LevelButton(game, "LEVEL 2"));

        // Cancel closes the dialog too, without opening the level's stage select.
        game.Run("click LEVEL 2", "click CancelButton", "wait 1");
        Assert.DoesNotContain("LockedDialog", game.Screen);
        Assert.DoesNotContain("StageSelectRoot", game.Screen);

        game = new Game();
        // The store's first initialization is made to fail. The first PurchaseButton click logs
        // the initialization of 23 products but no purchase and leaves the dialog open, and a
        // second click then reaches the purchase.
        UnityEngine.Purchasing.StandInStore.FailNextInitialize();
        game.Start().Run("click StartButton", "click OkButton", "click LEVEL 2");
        var log = After(game, "click PurchaseButton", "wait 1");
        Assert.Contains("[IAP] initialize 23 products", log);
        Assert.DoesNotContain("[IAP] purchase", log);
        Assert.Contains("LockedDialog(Clone)/Title: LOCKED", game.Screen);
        Assert.Contains("[IAP] purchase com.example.oneline.level2 unpaid", After(game, "click PurchaseButton", "wait 1"));
    }

    [Fact]
    public void UnlockedLevelOpensItsStagesAndAStageOpensTheGame()
    {
        // DAWN is open on a fresh install, so its click goes straight to its stage select.
        var game = new Game().Start().Run("click StartButton", "click OkButton", "wait 1", "click DAWN");
        Assert.Contains("Canvas/StageSelectRoot/Title: DAWN", game.Screen);
        game.Run("click BackButton", "click PrevButton", "wait 1", "click LEVEL 1");
        var screen = game.Screen;
        Assert.Contains("Canvas/StageSelectRoot/Title: LEVEL 1", screen);
        // LEVEL 1 lists 50 stage buttons and no 51st.
        Assert.Contains("Canvas/StageSelectRoot/Stages/Stage50 [button]", screen);
        Assert.DoesNotContain("Stage51", screen);

        game.Run("click BackButton");
        Assert.Contains("Canvas/LevelSelectRoot/Title: BASIC", game.Screen);
        game.Run("click LEVEL 1", "click Stage3", "wait 1");
        screen = game.Screen;
        Assert.Contains("Canvas/GameRoot/BasicHeader/StageName: 3", screen);
        // Stage 3 starts with its line from 300,150 to 0,0 undrawn; this is the first segment of
        // the stage's route in PlayTests.
        Assert.Contains("line 300,150-0,0 drawn 0", screen);
    }

    [Fact]
    public void ProgressIsBackAfterRestart()
    {
        // Clears stage 1, goes on to stage 2, spends one hint there (10 → 9), goes home and buys
        // LEVEL 2 with an approved purchase, all before the restart.
        var game = new Game().Start().Run(PlayFirstStage);
        game.Run("click NextButton", "wait 3", "click HintButton", "wait 2", "click PauseButton", "click HomeButton", "wait 1", "click StartButton", "wait 1");
        UnityEngine.Purchasing.StandInStore.ApproveNextPurchase();
        game.Run("click LEVEL 2", "click PurchaseButton", "wait 1");

        game = game.Restart().Run("click StartButton", "wait 1");
        // After the restart all of that is back: one clear counted of BASIC's 68 and of LEVEL 1's
        // 50, LEVEL 2 unlocked at 0/2, stage 1 starred, no tutorial again and 9 hints.
        Assert.Contains("Canvas/LevelSelectRoot/ClearCount: 1/68", game.Screen);
        Assert.Equal("★     1/50", LevelButton(game, "LEVEL 1"));
        Assert.Equal("★     0/2", LevelButton(game, "LEVEL 2"));
        game.Run("click LEVEL 1");
        Assert.Contains("Canvas/StageSelectRoot/Stages/Stage1: 1 ★", game.Screen);
        game.Run("click Stage1", "wait 1");
        Assert.DoesNotContain("TutorialDialog", game.Screen);
        Assert.Contains("HintButton/HintCount: 9", game.Screen);

        // The saved prefs text contains none of the three save classes' names.
        var prefs = File.ReadAllText(game.PrefsPath);
        Assert.DoesNotContain("StageClearPersistanceInfo", prefs);
        Assert.DoesNotContain("ItemPersistanceInfo", prefs);
        Assert.DoesNotContain("ApplicationPersistanceInfo", prefs);
    }
}
