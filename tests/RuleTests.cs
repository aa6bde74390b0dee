// The rules the game's jobs rest on, and the public calls that nothing in the game calls, through the project's own classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Main.Common;
using Main.Data;
using Main.Game;
using UnityEngine;
using Xunit;
using Dialog = ClearDialogController.ClearDialogType;

/// <summary>
/// Each fact starts from new Game(). The facts that reload pass the first game's PrefsPath to a
/// second Game, and after that the persistence singletons are new instances filled from that file,
/// as the NotSame asserts check.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// Short names for the three drawable line types keep the figure literals readable;
    /// LineInfo.Type.Closed is written out where a fact needs it.
    /// </summary>
    const LineInfo.Type N = LineInfo.Type.Normal, O = LineInfo.Type.OneWay, W = LineInfo.Type.Twice;

    static Vector2 V(float x, float y) => new Vector2(x, y);
    /// <summary>
    /// Start and end go in that order, which matters for OneWay lines: the arrow runs from (x1, y1)
    /// to (x2, y2), and the point at the far end gets no drawable line back.
    /// </summary>
    static LineInfo L(LineInfo.Type type, float x1, float y1, float x2, float y2) => new LineInfo(type, V(x1, y1), V(x2, y2));
    static List<PointInfo> Points(params LineInfo[] lines) => PointManager.CreatePointsFromLines(lines.ToList());
    /// <summary>
    /// Returns null when no point sits at the position, as the check with (5, 5) further down
    /// shows.
    /// </summary>
    static PointInfo At(List<PointInfo> points, float x, float y) => PointManager.GetPointFromPosition(points, V(x, y));
    /// <summary>
    /// Prints each point as "x,y" joined by spaces, or "none" for a null route, so a route through
    /// (0,-1) and then (0,0) reads "0,-1 0,0".
    /// </summary>
    static string Route(List<PointInfo> route) => route == null ? "none" : string.Join(" ", route.Select(p => p.position.x + "," + p.position.y));

    // StageFinishCommand reads the stage from SceneData, as the game sets it.
    static Dialog Finish(int world, int area, int stage)
    {
        SceneData.StageNumber = stage;
        return StageFinishCommand.Execute(world, area, stage);
    }

    // Clears other stages (numbers from 100) until the level has that many clears.
    static void Fill(int world, int area, int count)
    {
        var info = StageClearPersistanceInfo.Instance;
        // The count is read again on each pass, so a level that already has enough clears gets
        // none. Starting at 100 keeps away from the stage numbers 0–49 that the facts finish
        // directly. On an empty level, Fill(1, 2, 60) clears stages 100 to 159, which is the
        // maximum checked after the reload.
        for (var stage = 100; info.ClearCountOfLevel(world, area) < count; stage++)
        {
            info.ClearStage(world, area, stage);
        }
    }

    /// <summary>
    /// Splitting on the text yields one more piece than there are matches: two matches give three
    /// pieces, so Count returns 2.
    /// </summary>
    static int Count(Game game, string text) => game.Log.ToString().Split(text).Length - 1;

    [Fact]
    public void StageFinishBeforeTheReviewAsksForItAndEndsAtTheLastLevels()
    {
        new Game().Start();
        // Here the first clear of stage 2 returns HintPointAdd, and finishing the same stage again
        // returns None.
        Assert.Equal(Dialog.HintPointAdd, Finish(0, 0, 2));
        Assert.Equal(Dialog.None, Finish(0, 0, 2));
        // A new clear of stage 5, made before StoreReviewDone is set, returns ReviewRequest.
        Assert.Equal(Dialog.ReviewRequest, Finish(0, 0, 5));
        // Level (0, 0) then holds 24 clears (stages 2, 5 and 100–121), so level (0, 1) is still
        // locked.
        Fill(0, 0, 24);
        Assert.False(PersistanceInfoHelper.CanPlayLevel(0, 1));
        // Stage 40 is the 25th clear. It returns the unlock variant of ReviewRequest, and level
        // (0, 1) becomes playable.
        Assert.Equal(Dialog.ReviewRequestWithUnlockNextLevel, Finish(0, 0, 40));
        Assert.True(PersistanceInfoHelper.CanPlayLevel(0, 1));
        Fill(0, 0, 49);
        // Fill stops at 49 clears, so stage 49 is the 50th clear and returns the complete-level
        // variant; finishing it again gives None.
        Assert.Equal(Dialog.ReviewRequestWithCompleteLevel, Finish(0, 0, 49));
        Assert.Equal(Dialog.None, Finish(0, 0, 49));
        // Stage 48, a new clear made after completion, returns the lucky-chance hint dialog here.
        Assert.Equal(Dialog.HintPointByMovieAdsLuckyChance, Finish(0, 0, 48));
        // the 25th clear of LIGHTISE and of BASIC's last level unlocks nothing
        Fill(1, 9, 24);
        Assert.Equal(Dialog.None, Finish(1, 9, 40));
        Fill(0, 9, 24);
        Assert.Equal(Dialog.None, Finish(0, 9, 40));
    }

    [Fact]
    public void StageFinishAfterTheReviewOnlyGivesAndUnlocks()
    {
        new Game().Start();
        // With StoreReviewDone set, the same milestones return the plain variants: UnlockNextLevel
        // at the 25th clear and CompleteLevel at the 50th.
        ApplicationPersistanceInfo.Instance.StoreReviewDone = true;
        Assert.Equal(Dialog.HintPointAdd, Finish(1, 0, 12));
        // A new clear of stage 5 in level (1, 0) gives None, where level (0, 0) gave ReviewRequest
        // before the flag was set.
        Assert.Equal(Dialog.None, Finish(1, 0, 5));
        Fill(1, 8, 24);
        Assert.False(PersistanceInfoHelper.CanPlayLevel(1, 9));
        Assert.Equal(Dialog.UnlockNextLevel, Finish(1, 8, 40));
        Assert.True(PersistanceInfoHelper.CanPlayLevel(1, 9));
        Fill(1, 8, 49);
        Assert.Equal(Dialog.CompleteLevel, Finish(1, 8, 49));
        // After completion, new clears of stages 3 and 4 give None, and stage 5 gives the
        // lucky-chance dialog.
        Assert.Equal(Dialog.None, Finish(1, 8, 3));
        Assert.Equal(Dialog.None, Finish(1, 8, 4));
        Assert.Equal(Dialog.HintPointByMovieAdsLuckyChance, Finish(1, 8, 5));
    }

    [Fact]
    public void CanPlayLevelByClearsItemsAndTheCompletePack()
    {
        new Game();
        var clears = StageClearPersistanceInfo.Instance;
        // Level (1, 0) is playable with no clears or items at all.
        Assert.True(PersistanceInfoHelper.CanPlayLevel(1, 0));
        Fill(0, 3, 24);
        // Fill left 24 clears on stages 100–123. Clearing stage 100 again adds none, so level (0,
        // 4) stays locked until stage 0 brings the 25th clear.
        clears.ClearStage(0, 3, 100);
        Assert.False(PersistanceInfoHelper.CanPlayLevel(0, 4));
        clears.ClearStage(0, 3, 0);
        Assert.True(PersistanceInfoHelper.CanPlayLevel(0, 4));
        // Clears in level (0, 3) open only the next level, not (0, 5).
        Assert.False(PersistanceInfoHelper.CanPlayLevel(0, 5));

        var items = ItemPersistanceInfo.Instance;
        // An unlock item opens just its own level: (1, 5) becomes playable while (0, 5) stays
        // locked.
        items.AddLevelUnlockItem(1, 5);
        Assert.True(PersistanceInfoHelper.CanPlayLevel(1, 5));
        Assert.False(PersistanceInfoHelper.CanPlayLevel(0, 5));
        // The complete pack opens world 0 up to its last level (0, 9) but leaves world 1 levels
        // such as (1, 6) locked.
        items.AddCompletePackItem();
        Assert.True(PersistanceInfoHelper.CanPlayLevel(0, 9));
        Assert.False(PersistanceInfoHelper.CanPlayLevel(1, 6));
    }

    [Fact]
    public void LineCanBeDrawnAsOftenAsItsTypeAllows()
    {
        new Game();
        // The lines are Normal, Twice, OneWay and Closed. Only the first three become points, and
        // each line is started from its first end, which for the OneWay line is the arrow's tail.
        var lines = new[] { L(N, 0, 0, 1, 0), L(W, 1, 0, 1, 1), L(O, 1, 1, 0, 0), new LineInfo(LineInfo.Type.Closed, V(0, 0), V(1, 1)) };
        var points = Points(lines.Take(3).ToArray());
        var begins = new[] { At(points, 0, 0), At(points, 1, 0), At(points, 1, 1), At(points, 0, 0) };
        // Allowed draws per line: Normal once, Twice twice, OneWay once from its tail, Closed
        // never.
        var allowed = new[] { 1, 2, 1, 0 };
        for (var i = 0; i < lines.Length; i++)
        {
            var line = new GameObject("line").AddComponent<LineController>();
            line.lineInfo = lines[i];
            // drawLineCount runs 0, 1, 2, and CanDraw must be true exactly while it is below the
            // allowed number; for the Twice line that gives true, true, false.
            for (line.drawLineCount = 0; line.drawLineCount <= 2; line.drawLineCount++)
            {
                Assert.Equal(line.drawLineCount < allowed[i], line.CanDraw(begins[i]));
            }
        }
    }

    [Fact]
    public void PointsFromLinesCloseOneWayLinesBackwards()
    {
        // A triangle whose first side is a OneWay arrow from (0, 0) to (1, 0).
        var points = Points(L(O, 0, 0, 1, 0), L(N, 1, 0, 1, 1), L(W, 1, 1, 0, 0));
        Assert.Equal(3, points.Count);
        var a = At(points, 0, 0);
        var b = At(points, 1, 0);
        Assert.Equal(O, a.GetLine(V(1, 0)).type);
        // From (1, 0) there is no line back to (0, 0); that point holds a Closed line ending there
        // instead.
        Assert.Null(b.GetLine(V(0, 0)));
        Assert.Contains(b.lines, line => line.type == LineInfo.Type.Closed && line.endPosition == V(0, 0));
        // Points come in first-seen order. The counts 3, 2, 3 match a Twice line weighing two and
        // every other entry, the Closed one included, weighing one; for example (0, 0) has OneWay
        // 1 + Twice 2.
        Assert.Equal(new[] { 3, 2, 3 }, points.Select(p => p.GetLineCount()));

        var all = PointManager.GetAllLines(points);
        // Each line appears once, walked point by point: (0, 0) gives the OneWay and Twice lines,
        // and (1, 0) gives the Normal one. The Closed entry is not listed.
        Assert.Equal(new[] { O, W, N }, all.Select(line => line.type));
    }

    [Fact]
    public void PointManagerHelpersFindCopyAndExtendPoints()
    {
        // An open path runs (0,0)–(1,0)–(1,1), with a Twice line on to (0,1); the weighted counts
        // in point order are 1, 2, 3, 2.
        var path = Points(L(N, 0, 0, 1, 0), L(N, 1, 0, 1, 1), L(W, 1, 1, 0, 1));
        // Odd and even go by the weighted count, so (0, 1), with a single Twice line, is even, and
        // only (0, 0) counts as a one-line point.
        Assert.Equal("0,0 1,1", Route(PointManager.GetOddPoints(path)));
        Assert.Equal("1,0 0,1", Route(PointManager.GetEvenPoints(path)));
        Assert.Equal("0,0", Route(PointManager.GetOneLinePoints(path)));
        Assert.Null(At(path, 5, 5));
        // ExistLine ignores direction: (1,1)→(1,0) matches the line drawn from (1,0) to (1,1).
        Assert.True(PointManager.ExistLine(path, V(1, 1), V(1, 0)));
        Assert.False(PointManager.ExistLine(path, V(0, 0), V(0, 1)));
        // The list-of-figures form matches when any figure holds the line, here the second one.
        Assert.True(PointManager.ExistLine(new List<List<PointInfo>> { Points(L(N, 5, 5, 6, 6)), path }, V(0, 1), V(1, 1)));

        var copy = PointManager.CopyPoints(path);
        // Clearing a copied point's lines leaves the original point's single line in place.
        copy[0].lines.Clear();
        Assert.Single(path[0].lines);
        Assert.Equal(W, At(copy, 0, 1).GetLine(V(1, 1)).type);

        // Adding (0,1)–(0,0) closes the path into a square, so each point of the result has two
        // line entries, while the original keeps a single one at (0, 0).
        var closed = PointManager.CopyPointsAddLine(path, V(0, 1), V(0, 0));
        Assert.Equal(new[] { 2, 2, 2, 2 }, closed.Select(p => p.lines.Count));
        Assert.NotNull(At(closed, 0, 0).GetLine(V(0, 1)));
        Assert.Single(At(path, 0, 0).lines);
        // Here, where a line between (1, 0) and (0, 0) already exists, the result is null.
        Assert.Null(PointManager.CopyPointsAddLine(path, V(1, 0), V(0, 0)));
    }

    [Fact]
    public void LineManagerHelpersTellOverlapsSplitsAndTwins()
    {
        // Only overlap along one line is refused. Partial overlap and containment (with the second
        // segment reversed) fail, while a shared end, a crossing and a parallel segment pass.
        Assert.False(LineManager.CanDrawLine(V(0, 0), V(2, 0), V(1, 0), V(3, 0)));
        Assert.False(LineManager.CanDrawLine(V(0, 0), V(3, 0), V(2, 0), V(1, 0)));
        Assert.True(LineManager.CanDrawLine(V(0, 0), V(1, 0), V(1, 0), V(2, 0)));
        Assert.True(LineManager.CanDrawLine(V(0, 0), V(2, 2), V(0, 2), V(2, 0)));
        Assert.True(LineManager.CanDrawLine(V(0, 0), V(2, 0), V(0, 1), V(2, 1)));

        // A split point must lie strictly inside the segment: the midpoint passes, while either
        // end, a point past the end and a point off the line all fail.
        Assert.True(LineManager.CanSplitLine(V(0, 0), V(2, 2), V(1, 1)));
        Assert.False(LineManager.CanSplitLine(V(0, 0), V(2, 2), V(2, 2)));
        Assert.False(LineManager.CanSplitLine(V(0, 0), V(2, 2), V(0, 0)));
        Assert.False(LineManager.CanSplitLine(V(0, 0), V(2, 2), V(3, 3)));
        Assert.False(LineManager.CanSplitLine(V(0, 0), V(2, 2), V(1, 0)));

        var lines = new List<LineInfo> { L(N, 0, 0, 1, 0), L(N, 1, 0, 1, 1) };
        // Matching ignores both direction and type: a Twice line from (1,1) to (1,0) matches the
        // Normal one from (1,0) to (1,1).
        Assert.True(LineManager.ExistLine(lines, L(W, 1, 1, 1, 0)));
        Assert.False(LineManager.ExistLine(lines, L(N, 0, 0, 1, 1)));
    }

    [Fact]
    public void PointInfoListsAreEqualForTheSameFigure()
    {
        var figure = new PointInfoList(Points(L(N, 0, 0, 1, 0), L(O, 1, 0, 1, 1), L(W, 1, 1, 0, 0)));
        // The same triangle, listed in another order with the Normal and Twice lines reversed,
        // equals the first; the OneWay line keeps its direction.
        IEquatable<PointInfoList> same = new PointInfoList(Points(L(W, 0, 0, 1, 1), L(N, 1, 0, 0, 0), L(O, 1, 0, 1, 1)));
        Assert.True(same.Equals(figure));
        // Assert.Contains finds the figure through the same equality.
        Assert.Contains(figure, new List<PointInfoList> { new PointInfoList(Points(L(O, 1, 0, 1, 1), L(W, 1, 1, 0, 0), L(N, 0, 0, 1, 0))) });
        // Six matches the line entries over the three points, two each with the Closed back-edge
        // counted, rather than the three lines drawn.
        Assert.Equal(6, figure.LineCount());

        var others = new[]
        {
            new PointInfoList(Points(L(N, 0, 0, 1, 0), L(O, 1, 1, 1, 0), L(W, 1, 1, 0, 0))),
            new PointInfoList(Points(L(N, 0, 0, 1, 0), L(O, 1, 0, 1, 1), L(N, 1, 1, 0, 0))),
            new PointInfoList(Points(L(N, 0, 0, 1, 0), L(O, 1, 0, 1, 1))),
        };
        // A reversed arrow, a Twice line turned Normal and a missing line each make the figure
        // compare unequal.
        Assert.All(others, other => Assert.False(((IEquatable<PointInfoList>)other).Equals(figure)));
        Assert.False(same.Equals(null));
        // one-way lines from (-1,0) and from (-2,0) sum to the same hash
        Assert.False(((IEquatable<PointInfoList>)new PointInfoList(Points(L(O, -1, 0, 0, 1)))).Equals(new PointInfoList(Points(L(O, -2, 0, 0, 1)))));
    }

    [Fact]
    public void OnestrokeSketchFindsARouteWhereThereIsOne()
    {
        // a kite with a twice-line tail and a one-way line: the route keeps to the arrow
        var kite = Points(L(W, 0, -1, 0, 0), L(N, -1, 1, 0, 0), L(N, 1, 1, -1, 1), L(O, 0, 0, 1, 1));
        // Six matches the route below: five steps, with the Twice tail walked twice, plus the
        // starting point.
        Assert.Equal(6, OnestrokeSketchManager.GetRouteCount(PointManager.GetAllLines(kite)));
        // The walk goes up the tail, along the arrow to (1, 1), across to (-1, 1), back to (0, 0)
        // and down the tail again.
        Assert.Equal("0,-1 0,0 1,1 -1,1 0,0 0,-1", Route(OnestrokeSketchManager.GetOnestrokeSketchRoute(kite)));

        // a house: starts at one of its two odd points
        var house = Points(L(N, 0, 0, 2, 0), L(N, 2, 0, 2, 2), L(N, 2, 2, 0, 2), L(N, 0, 2, 0, 0), L(N, 0, 2, 1, 3), L(N, 1, 3, 2, 2), L(N, 0, 0, 2, 2));
        var route = OnestrokeSketchManager.GetOnestrokeSketchRoute(house);
        // Seven lines give eight route points. (0, 0) and (0, 2) are the odd points, with three
        // lines each, and the route begins at (0, 0).
        Assert.Equal(8, route.Count);
        Assert.Equal(V(0, 0), route[0].position);

        // a cross has four odd points: no route
        Assert.Null(OnestrokeSketchManager.GetOnestrokeSketchRoute(Points(L(N, 0, 0, 1, 0), L(N, 0, 0, -1, 0), L(N, 0, 0, 0, 1), L(N, 0, 0, 0, -1))));
        // An empty figure gives null as well.
        Assert.Null(OnestrokeSketchManager.GetOnestrokeSketchRoute(new List<PointInfo>()));
    }

    [Fact]
    public void MetricsCountDaysDropOldRecordsAndComeBackFromPlainPrefs()
    {
        var game = new Game();
        var metrics = MetricsPersistanceInfo.Instance;
        var boot = new DateTime(2024, 1, 10, 12, 0, 0, DateTimeKind.Utc);
        metrics.SaveFirstBootTimeIfNotExist(boot);
        // A second save with a later time keeps the first one, as FirstBootUnixTimeSec shows after
        // the reload.
        metrics.SaveFirstBootTimeIfNotExist(boot.AddDays(5));
        // Days are whole 24-hour periods since first boot: 23.9 h gives 0, 24 h gives 1, 3.5 days
        // gives 3, and a time before boot gives 0.
        Assert.Equal(0, metrics.GetDayCountFromFirstBoot(boot.AddHours(-3)));
        Assert.Equal(0, metrics.GetDayCountFromFirstBoot(boot.AddHours(23.9)));
        Assert.Equal(1, metrics.GetDayCountFromFirstBoot(boot.AddHours(24)));
        Assert.Equal(3, metrics.GetDayCountFromFirstBoot(boot.AddDays(3.5)));

        // Clears at +1 h, +25 h and +47 h fall on days 0, 1 and 1; the last one is in world 1 and
        // still counts for day 1.
        metrics.AddStageClearRecord(boot.AddHours(1), 0, 1, 1);
        metrics.AddStageClearRecord(boot.AddHours(25), 0, 1, 2);
        metrics.AddStageClearRecord(boot.AddHours(47), 1, 1, 3);
        metrics.AddStageStartRecord(boot.AddHours(2), 0, 1, 2);
        metrics.AddUseHintRecord(boot.AddDays(2), 0, 1, 2);
        Assert.Equal(new[] { 1, 2, 0 }, new[] { 0, 1, 2 }.Select(metrics.StageClearCountOfDay));
        // Deleting records from before day 1 empties day 0, including the stage start at +2 h,
        // while day 1 and the hint use on day 2 remain.
        metrics.DeletePreviousDayRecord(1);
        Assert.Equal(new[] { 0, 2, 0 }, new[] { 0, 1, 2 }.Select(metrics.StageClearCountOfDay));
        Assert.Equal(0, metrics.StageStartCountOfDay(0));
        Assert.Equal(1, metrics.UseHintCountOfDay(2));

        metrics.AppsFlyerStatus = AppsFlyerStatusConst.NonOrganic;
        metrics.AppsFlyerMediaSource = "adnet";
        // The attribution fields and this day-7 record are what the reload checks next.
        metrics.AddRecord(AppsFlyerEvent.CreateDay(7));
        metrics.Save();
        PlayerPrefs.Save();
        // With plain prefs, the save sits in the file under the MetricsPersistanceInfo.Singleton
        // key, unlike the saves in the encryption fact.
        Assert.Contains("MetricsPersistanceInfo.Singleton", File.ReadAllText(game.PrefsPath));

        new Game(game.PrefsPath);
        var back = MetricsPersistanceInfo.Instance;
        Assert.NotSame(metrics, back);
        Assert.Equal(boot.ToUnixTimeSec(), back.FirstBootUnixTimeSec);
        Assert.Equal(2, back.StageClearCountOfDay(1));
        Assert.Equal(1, back.UseHintCountOfDay(2));
        // For a NonOrganic status, ConversionValue returns the media source set above.
        Assert.Equal("adnet", back.ConversionValue());
        Assert.True(back.ExistRecord(AppsFlyerEvent.CreateDay(7)));
        // Only the day-7 record was added, so the day-14 record is absent.
        Assert.False(back.ExistRecord(AppsFlyerEvent.CreateDay(14)));
    }

    [Fact]
    public void TimerFlagIsTakenOncePerIntervalAndKeptInPrefs()
    {
        var game = new Game();
        // Before Register, a flag is not consumable.
        Assert.False(TimerFlag.IsConsumable("gift", 0));
        TimerFlag.Register("gift", 100);
        Assert.True(TimerFlag.IsRegistered("gift"));
        // A newly registered flag can be taken at once, even at time 0.
        Assert.True(TimerFlag.IsConsumable("gift", 0));
        TimerFlag.Consume("gift", 1000);
        // Registering again keeps the consume time: with an interval of 100 after consuming at
        // 1000, 1099 is too early and 1100 is ready.
        TimerFlag.Register("gift", 100);
        Assert.False(TimerFlag.IsConsumable("gift", 1099));
        Assert.True(TimerFlag.IsConsumable("gift", 1100));
        TimerFlag.Save();

        new Game(game.PrefsPath);
        // After Save and a reload, the registration and consume time hold, and an unregistered
        // name stays unregistered.
        Assert.True(TimerFlag.IsRegistered("gift"));
        Assert.False(TimerFlag.IsRegistered("other"));
        Assert.False(TimerFlag.IsConsumable("gift", 1099));
        Assert.True(TimerFlag.IsConsumable("gift", 1100));
    }

    [Fact]
    public void EncryptedSavesComeBackWhole()
    {
        var game = new Game();
        var clears = StageClearPersistanceInfo.Instance;
        Fill(1, 2, 60);
        clears.Save();
        var items = ItemPersistanceInfo.Instance;
        items.AddHintItem(7);
        items.AddLevelUnlockItem(1, 4);
        items.Save();
        var app = ApplicationPersistanceInfo.Instance;
        app.SoundEnable = false;
        app.AddTutorialHistory(TutorialType.OneWay);
        app.AddUpdateHistory("2.0");
        app.Save(true);
        var file = File.ReadAllText(game.PrefsPath);
        // Unlike the metrics save, neither a Singleton key nor a field name shows in the prefs
        // file.
        Assert.DoesNotContain("Singleton", file);
        Assert.DoesNotContain("hintItemCount", file);
        // Decrypt with the same key and iv returns the bytes given to Encrypt.
        Assert.Equal(new byte[] { 1, 2, 3 }, Belravio.AesCryptography.Decrypt(Belravio.AesCryptography.Encrypt(new byte[] { 1, 2, 3 }, "key", "iv"), "key", "iv"));

        new Game(game.PrefsPath);
        Assert.NotSame(clears, StageClearPersistanceInfo.Instance);
        Assert.Equal(60, StageClearPersistanceInfo.Instance.ClearCountOfLevel(1, 2));
        // 159 = 100 + 60 − 1, the last stage Fill cleared; 60 clears are past the 25 that open
        // level (1, 3).
        Assert.Equal(159, StageClearPersistanceInfo.Instance.MaxClearStageOfLevel(1, 2));
        Assert.True(StageClearPersistanceInfo.Instance.IsUnlockLevel(1, 3));
        // Hints start at DefaultHintCount, and the added 7 stay on top after the reload.
        Assert.Equal(ItemPersistanceInfo.DefaultHintCount + 7, ItemPersistanceInfo.Instance.HintItemCount);
        Assert.True(ItemPersistanceInfo.Instance.HasLevelUnLockItem(1, 4));
        Assert.False(ApplicationPersistanceInfo.Instance.SoundEnable);
        Assert.True(ApplicationPersistanceInfo.Instance.HasTutorialHistory(TutorialType.OneWay));
        // Only the added tutorial is recorded.
        Assert.False(ApplicationPersistanceInfo.Instance.HasTutorialHistory(TutorialType.Normal));
        Assert.True(ApplicationPersistanceInfo.Instance.HasUpdateHistory("2.0"));
    }

    [Fact]
    public void ClearMilestonesGoToAppsFlyerOnceInTheirDayWindow()
    {
        var game = new Game();
        // First boot a day and a minute back makes the start day 1, which sends the day_1 event
        // once.
        MetricsPersistanceInfo.Instance.SaveFirstBootTimeIfNotExist(DateTime.UtcNow.AddDays(-1).AddMinutes(-1));
        game.Start();
        for (var stage = 0; stage < 10; stage++)
        {
            // Ten new clears reach the 10-clear milestone; the repeat of stage 9 and the clear in
            // world 1 do not send it again.
            Finish(0, 0, stage);
        }
        Finish(0, 0, 9);
        Finish(1, 0, 0);
        Assert.Equal(1, Count(game, "trackRichEvent day_1 {day=1}"));
        Assert.Equal(1, Count(game, "trackRichEvent total_clear_10 {clear_count=10}"));
        Assert.Equal(1, Count(game, "trackRichEvent day3_clear_10 {day=3,clear_count=10}"));
        Assert.Equal(0, Count(game, "day1_clear"));

        // As the zero count for "_10 " shows, the restarted game's log lacks the earlier events.
        game = game.Restart();
        // Fill calls ClearStage directly and sends nothing. The one Finish brings the total to 11
        // + 19 + 1 = 31, past 30, so each 30-clear event is sent once.
        Fill(0, 1, 19);
        Finish(0, 1, 0);
        Assert.Equal(1, Count(game, "trackRichEvent total_clear_30 "));
        Assert.Equal(1, Count(game, "trackRichEvent day3_clear_30 "));
        Assert.Equal(0, Count(game, "_10 "));
    }

    [Fact]
    public void OldSaveDataMigratesIntoTheNewSaves()
    {
        var game = new Game();
        // The old SaveData is filled with hints, the remove-ads item, an unlocked area, two
        // clears, sound and tutorial flags and an update entry.
        var old = SaveData.Instance;
        old.AddHintItem(5, false);
        old.AddRemoveAdsItem();
        old.UnlockArea(3);
        old.AddClearInfo(0, 2);
        old.AddClearInfo(3, 49);
        old.soundOnFlag = false;
        old.IsTutorialOneWayFinished = true;
        old.UpdateInfoHistory.Add("1.2");
        old.Save();

        new Game(game.PrefsPath);
        // Migration runs on a game loaded from the old save, and the next reload reads what it
        // wrote.
        SaveDataMigrateCommand.Execute();

        new Game(game.PrefsPath);
        var items = ItemPersistanceInfo.Instance;
        Assert.Equal(Constants.DefaultHintItemCount + 5, items.HintItemCount);
        Assert.True(items.HasRemoveAdsItem);
        var clears = StageClearPersistanceInfo.Instance;
        // Area 3 of the old data becomes level (0, 3) only.
        Assert.True(clears.IsUnlockLevel(0, 3));
        Assert.False(clears.IsUnlockLevel(0, 2));
        // Old clears are (area, stage) pairs in world 0: (0, 2) becomes stage 2 of level (0, 0),
        // and (3, 49) becomes stage 49 of level (0, 3).
        Assert.True(clears.IsClearStage(0, 0, 2));
        Assert.True(clears.IsClearStage(0, 3, 49));
        Assert.Equal(2, clears.ClearCountOfWorld(0));
        var app = ApplicationPersistanceInfo.Instance;
        Assert.False(app.SoundEnable);
        Assert.True(app.HasTutorialHistory(TutorialType.OneWay));
        Assert.False(app.HasTutorialHistory(TutorialType.Normal));
        Assert.True(app.HasUpdateHistory("1.2"));
    }

    [Fact]
    public void AndroidIdsComeFromTheDevice()
    {
        try
        {
            // The finally block clears both variables so that no other fact sees them.
            Environment.SetEnvironmentVariable("ANDROID_ID", "9774d56d682e549c");
            Environment.SetEnvironmentVariable("ANDROID_IMEI", "356938035643809");
            Assert.Equal("9774d56d682e549c", IDHelperAndroid.AndroidId());
            Assert.Equal("356938035643809", IDHelperAndroid.IMEI());
        }
        finally
        {
            Environment.SetEnvironmentVariable("ANDROID_ID", null);
            Environment.SetEnvironmentVariable("ANDROID_IMEI", null);
        }
    }

    /// <summary>
    /// A singleton subclass that counts its Setup calls.
    /// </summary>
    class Keeper : Belravio.Singleton<Keeper>
    {
        public int setups;
        protected override void Setup() => setups++;
    }

    [Fact]
    public void SingletonKeepsTheFirstAndDestroysLaterCopies()
    {
        new Game();
        var first = new GameObject("first").AddComponent<Keeper>();
        var second = new GameObject("second");
        var copy = second.AddComponent<Keeper>();
        // One engine frame runs. After it, the first component is the instance and has been set up
        // once, and the second object is destroyed without a Setup.
        EngineLoop.Frame();
        Assert.Same(first, Keeper.Instance);
        Assert.Equal(1, first.setups);
        Assert.Equal(0, copy.setups);
        // Comparing with null uses the engine's equality, which reports a destroyed object as
        // null.
        Assert.True(second == null);
        Assert.False(first.gameObject == null);
    }
}
