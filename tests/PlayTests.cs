/*
 * Plays stages by dragging through their points and checks the drawing rules, undo and reset,
 * hints, the pause dialog, tutorials, the result and clear dialogs, ads and what a clear reports.
 * Play builds each game in order: new Game() resets statics and prefs, the optional setUp writes
 * saves, and only then Start() builds the scene and the commands go from home to the stage. Route
 * holds LEVEL 1's solving drags, and Clears adds set-up clears. Log returns the output so far and
 * empties it, so a later read sees only what came after.
 */
using System;
using System.Linq;
using Main.Game;
using UnityEngine.Purchasing;
using Xunit;

public class PlayTests
{
    // The hint route of BASIC level 1's stages 1..7, as drag commands.
    static readonly string[] Route =
    {
        "drag -75,0 -75,150 75,-150 -75,0",
        "drag -150,75 -150,225 150,75 150,-225 -150,75",
        "drag 300,150 0,0 -300,-150 0,150 300,150",
        "drag 150,75 150,-75 -150,-75 -150,75 150,75 150,-75",
        "drag -75,75 -75,-75 75,-75 -75,75 75,75 -75,-75",
        "drag 150,-150 150,0 -150,0 150,300 150,0 -150,0 150,-300",
        "drag -75,150 75,-150 -75,-150 -75,150 75,0 75,-150",
    };

    // A fresh game (after the set-up of its saves) on the given stage of a level.
    static Game Play(string stage, string level = "LEVEL 1", Action setUp = null)
    {
        // new Game() comes first so that setUp writes into freshly reset statics and prefs, which
        // Start() then reads. The OkButton click closes the New World dialog of a fresh install,
        // and a stage's own tutorial is left for the test to close.
        var game = new Game();
        setUp?.Invoke();
        return game.Start().Run("click StartButton", "click OkButton", "click " + level, "click " + stage, "wait 1");
    }

    // The current stage's hint route, as a drag command.
    static string HintRoute()
    {
        // Reads the current stage's hint points and formats them with the invariant culture, so
        // any fraction is written with a '.' whatever the machine's locale.
        return "drag " + string.Join(" ", SceneData.StageInfo.hint.Select(p => FormattableString.Invariant($"{p.position.x},{p.position.y}")));
    }

    static void Clears(int world, int level, int count)
    {
        // Set-up clears start at stage index 10, so stages 1 and 2, which the tests play, stay
        // uncleared and their clear counts as a new one; e.g. Clears(0, 0, 24) plus clearing
        // Stage1 makes LEVEL 1's 25th clear.
        for (var i = 0; i < count; i++)
        {
            StageClearPersistanceInfo.Instance.ClearStage(world, level, 10 + i);
        }
        StageClearPersistanceInfo.Instance.Save();
    }

    static string Log(Game game)
    {
        // Returns everything printed so far and empties the writer's buffer, so the next read
        // starts from here.
        var log = game.Log.ToString();
        game.Log.GetStringBuilder().Clear();
        return log;
    }

    [Fact]
    public void DrawingFollowsEachLineTypeAndTheWholeFigureClears()
    {
        // Stage5 opens with its one-way tutorial, which the OkButton closes.
        var game = Play("Stage5").Run("click OkButton", "wait 1");
        Assert.Contains("BasicHeader/LevelName: 1", game.Screen);
        Assert.Contains("BasicHeader/StageName: 5", game.Screen);

        // A drag against the one-way line's direction leaves it at 0, a drag to a spot off the
        // figure adds nothing, and going down and back up one plain line leaves it drawn once.
        game.Run("drag -75,-75 75,75", "drag -75,75 -225,225", "drag -75,75 -75,-75 -75,75");
        var screen = game.Screen;
        Assert.Contains("line 75,75--75,-75 OneWay drawn 0", screen);
        Assert.Contains("line -75,75--75,-75 drawn 1", screen);
        Assert.Contains("line -75,75-75,75 drawn 0", screen);

        // The full route draws the one-way line along its direction. The NextButton appears only
        // after the clear's delay, which here is more than one second and no more than three.
        game.Run("drag -75,-75 75,-75 -75,75 75,75 -75,-75", "wait 1");
        Assert.Contains("line 75,75--75,-75 OneWay drawn 1", game.Screen);
        Assert.DoesNotContain("NextButton", game.Screen);
        game.Run("wait 2");
        Assert.Contains("NextButton [button]", game.Screen);

        // Three passes over Stage4's Twice line count 2, not 3, and no other line is drawn by
        // them.
        game = Play("Stage4").Run("click OkButton", "wait 1", "drag 150,75 150,-75 150,75 150,-75");
        Assert.Contains("line 150,75-150,-75 Twice drawn 2", game.Screen);
        Assert.DoesNotContain("drawn 1", game.Screen);
    }

    [Fact]
    public void LuminousHeaderShowsTheLevelNameAndTheClearStar()
    {
        // DAWN's header shows the level name and 'STAGE n', and no clear star before the stage is
        // cleared.
        var game = Play("Stage1", "DAWN").Run("click OkButton", "wait 1");
        Assert.Contains("LuminousHeader/LevelName: DAWN", game.Screen);
        Assert.Contains("LuminousHeader/StageName: STAGE 1", game.Screen);
        Assert.DoesNotContain("ClearStar", game.Screen);

        // The drag clears DAWN's stage 1; coming back to it from home then shows the star.
        game.Run("drag -75,-150 -75,0 75,150 -75,-150", "wait 3", "click HomeButton", "click StartButton", "click DAWN", "click Stage1", "wait 1");
        Assert.Contains("LuminousHeader/ClearStar/Label: CLEARED", game.Screen);
    }

    [Fact]
    public void BackUndoesTheLastLineAndResetErasesAll()
    {
        // Two segments are drawn, then Back removes only the last one.
        var game = Play("Stage2").Run("drag -150,75 -150,225 150,75", "click BackButton");
        Assert.Contains("line -150,75--150,225 drawn 1", game.Screen);
        Assert.Contains("line -150,225-150,75 drawn 0", game.Screen);

        // Reset undraws every line and logs reset_stage with world, level and stage counted from
        // 1.
        game.Run("drag -150,225 150,75 150,-225", "click ResetButton", "wait 1");
        Assert.DoesNotContain("drawn 1", game.Screen);
        Assert.Contains("[GA] stage reset_stage 1-1-2", game.Log.ToString());

        // Clearing the order adjuster takes the lines it was given off the board.
        var line = SceneData.GameRootController.lineControllers[0].gameObject;
        // Clear is called on the component directly, not through a button, and the short wait lets
        // a frame run before the line object is checked.
        SceneData.GameRootController.GetComponent<OrderAdjuster>().Clear();
        game.Run("wait 0.1");
        Assert.True(line == null);
    }

    [Fact]
    public void HintUsesAnItemAndNumbersTheNextThreePointsOrOpensTheShop()
    {
        // After one drawn segment, a hint undraws everything, numbers the first three points of
        // the hint route and spends one of the 10 hints.
        var game = Play("Stage2").Run("drag -150,75 -150,225", "click HintButton", "wait 3");
        var screen = game.Screen;
        Assert.Contains("point -150,75 hint 1\npoint -150,225 hint 2\npoint 150,75 hint 3\npoint 150,-225\n", screen);
        Assert.Contains("HintButton/HintCount: 9", screen);
        Assert.DoesNotContain("drawn 1", screen);

        // A second hint numbers the fourth point too, and the count of 8 is read back after a
        // restart, so it was saved.
        game.Run("click HintButton", "wait 3");
        Assert.Contains("point 150,-225 hint 4", game.Screen);
        game.Restart();
        Assert.Equal(8, ItemPersistanceInfo.Instance.HintItemCount);

        // With the hint count saved as 0 before the start, the hint button opens the shop instead.
        game = Play("Stage8", setUp: () => { ItemPersistanceInfo.Instance.HintItemCount = 0; ItemPersistanceInfo.Instance.Save(); });
        game.Run("click HintButton", "wait 1");
        Assert.Contains("Canvas/ShopRoot/CloseButton", game.Screen);
    }

    [Fact]
    public void PauseShowsItsDialogThenResumesOrLeavesForStageSelectOrHome()
    {
        var game = Play("Stage2", "DAWN").Run("click PauseButton");
        Assert.Contains("PauseDialog(Clone)/ResumeButton", game.Screen);

        game.Run("click ResumeButton");
        Assert.DoesNotContain("PauseDialog", game.Screen);
        Assert.Contains("LuminousHeader/StageName: STAGE 2", game.Screen);

        game.Run("click PauseButton", "click StageSelectButton");
        Assert.Contains("StageSelectRoot/Title: DAWN", game.Screen);
        // DAWN stages log as 2-1-n, where LEVEL 1 stages log as 1-1-n.
        Assert.Contains("[GA] stage exit_stage 2-1-2", game.Log.ToString());

        // HomeButton leaves the stage for home, removes the game root and logs exit_stage as well.
        game.Run("click Stage3", "wait 1", "click PauseButton", "click HomeButton", "wait 1");
        Assert.Contains("HomeRoot/StartButton", game.Screen);
        Assert.DoesNotContain("GameRoot", game.Screen);
        Assert.Contains("[GA] stage exit_stage 2-1-3", game.Log.ToString());
    }

    [Fact]
    public void TutorialsShowOnceOnTheirFirstStagesAndAreRememberedAfterARestart()
    {
        // LEVEL 1 has tutorials on stages 1, 4 and 5. Each shows once, so stage 4 shows none the
        // second time, and after a restart none of the three shows one.
        var game = Play("Stage1");
        Assert.Contains("TutorialDialog(Clone)/Title", game.Screen);
        game.Run("click OkButton", "click PauseButton", "click StageSelectButton", "click Stage4", "wait 1");
        Assert.Contains("TutorialMultiLineDialog(Clone)/Title", game.Screen);
        game.Run("click OkButton", "click PauseButton", "click StageSelectButton", "click Stage5", "wait 1");
        Assert.Contains("TutorialOneWayDialog(Clone)/Title", game.Screen);
        game.Run("click OkButton", "click PauseButton", "click StageSelectButton", "click Stage4", "wait 1");
        Assert.DoesNotContain("Tutorial", game.Screen);

        game = game.Restart().Run("click StartButton", "click LEVEL 1");
        foreach (var stage in new[] { "Stage1", "Stage4", "Stage5" })
        {
            game.Run("click " + stage, "wait 1");
            Assert.DoesNotContain("Tutorial", game.Screen);
            game.Run("click PauseButton", "click StageSelectButton");
        }
    }

    [Fact]
    public void ResultDialogGoesOnToTheNextStageOrLevelSelectHomeShopAndShare()
    {
        // Stage 50 is LEVEL 1's last, so Next from its result leads to the level select.
        var game = Play("Stage50").Run(HintRoute(), "wait 3", "click NextButton", "wait 1");
        Assert.Contains("Canvas/LevelSelectRoot/ClearCount", game.Screen);

        // Share, Shop and Close all come back to stage 1's result, so Next still goes on to stage
        // 2, whose Next button shows only once it is cleared.
        game.Run("click LEVEL 1", "click Stage1", "wait 1", "click OkButton", Route[0], "wait 3", "click ShareButton");
        Assert.Contains("[Share] I cleared LEVEL 1-1 in 1LINE!", game.Log.ToString());
        game.Run("click ShopButton", "wait 1");
        Assert.Contains("Canvas/ShopRoot/CloseButton", game.Screen);
        game.Run("click CloseButton", "wait 1", "click NextButton", "wait 2");
        Assert.Contains("BasicHeader/StageName: 2", game.Screen);
        Assert.DoesNotContain("NextButton", game.Screen);

        // Home from stage 2's result goes home with no ad dialog left on the screen.
        game.Run(Route[1], "wait 3", "click HomeButton", "wait 1");
        Assert.Contains("HomeRoot/StartButton", game.Screen);
        Assert.DoesNotContain("ResultAdDialog", game.Screen);
    }

    [Fact]
    public void NextWhileSomeClearParticlesAreGoneStillFliesEachParticleOnceOnTheNextClear()
    {
        // Next is clicked while the first clear's particles may still be in play. The check counts
        // only active children of the particle factory, 48 after the second clear.
        Play("Stage1").Run("click OkButton", Route[0], "wait 4", "click NextButton", "wait 1", Route[1], "wait 3");
        var particles = Particle2DFactory.Instance.transform;
        Assert.Equal(48, Enumerable.Range(0, particles.childCount).Count(i => particles.GetChild(i).gameObject.activeSelf));
    }

    [Fact]
    public void ClearingStagesOneToSevenShowsTheHintPointReviewAndVideoChanceDialogsAndInterstitialsFromTheThird()
    {
        // Plays stages 1 to 7 in a row from a fresh install. Clear 3 gives a hint point (10 → 11),
        // clear 6 asks for a review and clear 7 offers a video for a hint; ReviewButton answers
        // the first two, Cancel the others. Log empties the output before Next, so the check sees
        // only Next's output, which has interstitial_next from the third clear on.
        var game = Play("Stage1").Run("click OkButton");
        for (var stage = 0; stage < 7; stage++)
        {
            game.Run(Route[stage], "wait 3");
            var screen = game.Screen;
            Assert.Equal(stage == 2, screen.Contains("ClearDialog(Clone)/Title: Hint Point Get!"));
            Assert.Equal(stage == 5, screen.Contains("ClearDialog(Clone)/Title: Enjoying 1LINE?"));
            Assert.Equal(stage == 6, screen.Contains("ClearDialog(Clone)/Title: Lucky Chance!"));
            if (stage == 2) Assert.Contains("HintCount: 11", screen);
            // The loop stops at the seventh clear with Lucky Chance still open for the steps
            // below.
            if (stage == 6) break;
            game.Run(stage == 2 || stage == 5 ? "click ReviewButton" : "click CancelButton", "wait 1");
            Log(game);
            game.Run("click NextButton", "wait 2", "click OkButton");
            Assert.Equal(stage >= 2, game.Log.ToString().Contains("[Ad] interstitial show interstitial_next"));
        }
        // The review answered at clear 6 is kept as done.
        Assert.True(ApplicationPersistanceInfo.Instance.StoreReviewDone);
        // Lucky Chance's ReviewButton shows the video_hint ad and raises the hints from 11 to 12.
        game.Run("click ReviewButton", "wait 1");
        Assert.Contains("[Ad] interstitial show video_hint", game.Log.ToString());
        Assert.Contains("InfoDialog(Clone)/Message: You now have 12 hint points.", game.Screen);
        Assert.Equal(12, ItemPersistanceInfo.Instance.HintItemCount);
    }

    [Fact]
    public void ClearDialogUnlocksTheNextLevelAt25ClearsAndCompletesItAt50()
    {
        // 24 set-up clears plus this one make 25, which unlocks LEVEL 2; 49 plus one make 50,
        // which completes the level.
        var game = Play("Stage1", setUp: () => Clears(0, 0, 24)).Run("click OkButton", Route[0], "wait 3");
        Assert.Contains("ClearDialog(Clone)/Title: Congratulations!", game.Screen);
        Assert.Contains("ClearDialog(Clone)/MessageBody: LEVEL 2 is now unlocked!", game.Screen);
        Assert.True(StageClearPersistanceInfo.Instance.IsUnlockLevel(0, 1));

        game = Play("Stage1", setUp: () => Clears(0, 0, 49)).Run("click OkButton", Route[0], "wait 3");
        Assert.Contains("ClearDialog(Clone)/Title: Level Complete!", game.Screen);
    }

    [Fact]
    public void InterstitialAfterNextAndRectangleAdShowUnlessAdsAreRemoved()
    {
        foreach (var adsRemoved in new[] { false, true })
        {
            // With two set-up clears, the played clear is the third in all.
            var game = Play("Stage2", setUp: () => Clears(0, 1, 2));
            if (adsRemoved)
            {
                // Ads are removed by buying the shop's RemoveAds item with an approved purchase,
                // then going back to stage 2.
                game.Run("click PauseButton", "click HomeButton", "click ShopButton", "wait 1");
                StandInStore.ApproveNextPurchase();
                game.Run("click RemoveAdsButton(Clone)", "wait 1", "click CloseButton", "click StartButton", "click LEVEL 1", "click Stage2", "wait 1");
            }
            // The log is emptied so the checks below see only this clear and its Next.
            Log(game);
            game.Run(Route[1], "wait 3");
            Assert.Equal(!adsRemoved, game.Screen.Contains("ResultAdDialog(Clone)/NextButton"));
            game.Run("click NextButton", "wait 2");
            var log = Log(game);
            Assert.Equal(!adsRemoved, log.Contains("[Ad] banner show rectangle_clear"));
            Assert.Equal(!adsRemoved, log.Contains("[Ad] interstitial show interstitial_next"));
        }
    }

    [Fact]
    public void ClearSubmitsScoreAndAchievementsAndRecordsMetricsAndAnalytics()
    {
        // Nine set-up clears plus this one make 10, the score reported to world 1's board and the
        // number in the total_clear_10 event; the achievement's 4 comes with the single clear of
        // LEVEL 1.
        var game = Play("Stage2", setUp: () => Clears(0, 1, 9)).Run(Route[1], "wait 3");
        var log = game.Log.ToString();
        Assert.Contains("[Social] ReportScore oneline.leaderboard.world1 10", log);
        Assert.Contains("[Social] ReportProgress oneline.achievement.world1.level1.clear25 4", log);
        Assert.Contains("[GA] stage clear_stage 1-1-2", log);
        Assert.Contains("[GA] progression finish 1-1-2", log);
        Assert.Contains("[AppsFlyer] trackRichEvent total_clear_10", log);

        game = game.Restart();
        // Read back after a restart, today's metric counts 1 clear: the played one, not the nine
        // set up through ClearStage.
        var metrics = MetricsPersistanceInfo.Instance;
        Assert.Equal(1, metrics.StageClearCountOfDay(metrics.GetDayCountFromFirstBoot(DateTime.UtcNow)));
    }
}
