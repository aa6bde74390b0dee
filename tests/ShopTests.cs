// The shop, ads, the daily bonus, the shop button's free hint and tracking, through the example's scene.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// Each fact drives a Game by text commands (click, drag, wait, pause, resume) and checks Screen,
/// made of object paths with their text, and Log.
/// </summary>
public class ShopTests
{
    /// <summary>
    /// Path prefix of the shop's scrolling item list.
    /// </summary>
    const string Item = "Canvas/ShopRoot/ShopScrollView/Content/";

    // The line that follows the first line ending with `text`.
    static string LineAfter(string screen, string text)
    {
        // Trailing carriage returns are cut so that EndsWith works with either line ending.
        var lines = screen.Split('\n').Select(line => line.TrimEnd('\r')).ToList();
        return lines[lines.FindIndex(line => line.EndsWith(text)) + 1];
    }

    static Game Approved(Game game, string command)
    {
        // The approval applies to the next purchase only, so it is set right before the click; the
        // 1-second wait lets the purchase finish before the asserts.
        StandInStore.ApproveNextPurchase();
        return game.Run(command, "wait 1");
    }

    static void WithBonusInterval(int seconds, Action body)
    {
        // A unique temp file keeps parallel runs apart. REMOTE_SETTINGS points the game at it for
        // the body only, and the finally block removes both the variable and the file even when an
        // assert fails.
        var path = Path.Combine(Path.GetTempPath(), "oneline-remote-" + Guid.NewGuid().ToString("N") + ".json");
        File.WriteAllText(path, "{\"SecTimeToEnableBonus\": " + seconds + "}");
        Environment.SetEnvironmentVariable("REMOTE_SETTINGS", path);
        try { body(); }
        finally { Environment.SetEnvironmentVariable("REMOTE_SETTINGS", null); File.Delete(path); }
    }

    // A time server on this machine: answers every request with 200 and a Date header of `Now`.
    sealed class TimeServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Now is read on every request, so a fact may change it between restarts.
        /// </summary>
        public DateTime Now = new DateTime(2030, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public TimeServer()
        {
            // Binding port 0 gets a free port from the system; the probe is stopped so that
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add(url + "/");
            listener.Start();
            // Games started while this variable is set send their web requests to this listener.
            Environment.SetEnvironmentVariable("WEB_BASE_URL", url);
            Task.Run(async () =>
            {
                // The loop ends once Stop or Close ends listening, when the pending wait fails.
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    // The "r" format writes the RFC 1123 form that a Date header carries; the
                    // response has no body.
                    context.Response.Headers["Date"] = Now.ToString("r");
                    context.Response.Close();
                }
            });
        }

        // Stops answering: WEB_BASE_URL stays at the closed port, so requests fail as with no server.
        public void Stop() => listener.Stop();

        public void Dispose()
        {
            // Clearing WEB_BASE_URL keeps later games from using the closed port.
            listener.Close();
            Environment.SetEnvironmentVariable("WEB_BASE_URL", null);
        }
    }

    [Fact]
    public void ShopListsTheItemMasterAndUnpaidPurchasesGrantNothing()
    {
        var game = new Game().Start().Run("click ShopButton", "wait 1");
        var screen = game.Screen;
        // A new game has 10 hints.
        Assert.Contains("Canvas/ShopRoot/HintCount: 10", screen);
        Assert.Contains(Item + "CompletePackButton(Clone)/Price: $7.99", screen);
        Assert.Contains(Item + "CompletePackButton(Clone)/Description1: All BASIC levels, no ads and 50 hints", screen);
        Assert.Contains(Item + "RemoveAdsButton(Clone)/Product: Remove Ads", screen);
        Assert.Contains(Item + "FreeHintButton(Clone)/Product: 1 Free Hint", screen);
        foreach (var pack in new[] { "10 Hints", "30 Hints", "100 Hints" })
        {
            Assert.Contains(Item + "HintItemButton(Clone)/Product: " + pack, screen);
        }
        // Only one item carries the badge, and it is on the line after the 100-hint pack's
        // HintCount.
        Assert.Single(screen.Split('\n'), line => line.Contains("BEST VALUE"));
        Assert.Equal(Item + "HintItemButton(Clone)/BestValueBadge: BEST VALUE", LineAfter(screen, "HintCount: 100"));

        // Without ApproveNextPurchase each purchase ends unpaid: nothing is granted, no success is
        // tracked, the banner stays and both one-time items remain listed.
        game.Run("click 10 Hints", "wait 1", "click Remove Ads", "wait 1", "click Complete Pack", "wait 1");
        var log = game.Log.ToString();
        Assert.Contains("[IAP] purchase com.example.oneline.hint10 unpaid", log);
        Assert.Contains("[IAP] purchase com.example.oneline.removeads unpaid", log);
        Assert.Contains("[IAP] purchase com.example.oneline.completepack unpaid", log);
        Assert.DoesNotContain("success", log);
        Assert.DoesNotContain("[Ad] banner hide", log);
        screen = game.Screen;
        Assert.Contains("Canvas/ShopRoot/HintCount: 10", screen);
        Assert.Contains(Item + "CompletePackButton(Clone)", screen);
        Assert.Contains(Item + "RemoveAdsButton(Clone)", screen);
        Assert.Equal(10, ItemPersistanceInfo.Instance.HintItemCount);
        Assert.False(ItemPersistanceInfo.Instance.IsAdsRemoved);

        // Closing returns to the home screen.
        game.Run("click CloseButton", "wait 1");
        Assert.Contains("Canvas/HomeRoot/StartButton [button]", game.Screen);
    }

    [Fact]
    public void ApprovedPurchasesGrantTheirItemsAndStayAfterARestart()
    {
        // LEVEL 2 is locked on a new game, so clicking it opens the locked dialog, whose purchase
        // button shows the price.
        var game = new Game().Start().Run("click StartButton", "wait 1", "click OkButton", "click LEVEL 2", "wait 1");
        Assert.Equal("Canvas/Dialogs/LockedDialog(Clone)/PurchaseButton/Price: $0.99", LineAfter(game.Screen, "LockedDialog(Clone)/PurchaseButton [button]"));
        Approved(game, "click PurchaseButton");
        Assert.Contains("[IAP] purchase com.example.oneline.level2 approved", game.Log.ToString());
        Assert.DoesNotContain("LockedDialog", game.Screen);
        // Buying unlocks LEVEL 2 alone; LEVEL 3 still shows LOCKED.
        Assert.EndsWith("ClearCount: ★     0/2", LineAfter(game.Screen, "Level: LEVEL 2"));
        Assert.EndsWith("ClearCount: LOCKED", LineAfter(game.Screen, "Level: LEVEL 3"));

        game.Run("click CloseButton", "wait 1", "click ShopButton", "wait 1");
        Approved(game, "click 10 Hints");
        Assert.Contains("[IAP] confirm com.example.oneline.hint10", game.Log.ToString());
        // The 10-hint pack gives 10 + 10 = 20.
        Assert.Contains("Canvas/ShopRoot/HintCount: 20", game.Screen);

        Approved(game, "click Remove Ads");
        Assert.Contains("[Ad] banner hide banner", game.Log.ToString());
        // Remove Ads hides the banner and drops its own button from the list.
        Assert.DoesNotContain("RemoveAdsButton", game.Screen);
        Assert.True(AdSwitcher.HasRemoveAdsItem);

        Approved(game, "click Complete Pack");
        var screen = game.Screen;
        // The Complete Pack adds 50 hints, 20 + 50 = 70, and its button goes.
        Assert.Contains("Canvas/ShopRoot/HintCount: 70", screen);
        Assert.Contains("InfoDialog(Clone)/Title: Thank You!", screen);
        Assert.DoesNotContain("CompletePackButton", screen);
        var log = game.Log.ToString();
        foreach (var id in new[] { "level2", "hint10", "removeads", "completepack" })
        {
            Assert.Contains("[GA] shop com.example.oneline." + id + " success", log);
        }

        game.Run("click OkButton", "click CloseButton", "wait 1", "click StartButton", "wait 1");
        // Only log text after the earlier snapshot is searched: after the purchases, starting play
        // shows no interstitial.
        Assert.DoesNotContain("interstitial show", game.Log.ToString().Substring(log.Length));
        // LEVEL 10 is open through the pack.
        Assert.EndsWith("ClearCount: ★     0/2", LineAfter(game.Screen, "Level: LEVEL 10"));

        game = game.Restart().Run("wait 1", "click ShopButton", "wait 1");
        // After the restart no banner call at all is logged, and the bought items stay bought.
        Assert.DoesNotContain("[Ad] banner", game.Log.ToString());
        screen = game.Screen;
        Assert.Contains("Canvas/ShopRoot/HintCount: 70", screen);
        Assert.DoesNotContain("CompletePackButton", screen);
        Assert.DoesNotContain("RemoveAdsButton", screen);
    }

    [Fact]
    public void FreeHintGivesAHintOnlyForAWatchedVideo()
    {
        var game = new Game().Start().Run("click ShopButton", "wait 1");
        // NextOutcome sets how the next video ends. A failed video shows the No Video Available
        // dialog, and a skipped one shows nothing and adds no hint; both are tracked as failures.
        AdSwitcherInterstitial.NextOutcome = AdSwitcherInterstitial.Outcome.Failed;
        game.Run("click 1 Free Hint", "wait 1");
        Assert.Contains("InfoDialog(Clone)/Title: No Video Available", game.Screen);
        game.Run("click OkButton", "wait 1");
        AdSwitcherInterstitial.NextOutcome = AdSwitcherInterstitial.Outcome.Skipped;
        game.Run("click 1 Free Hint", "wait 1");
        Assert.DoesNotContain("InfoDialog", game.Screen);
        Assert.Contains("Canvas/ShopRoot/HintCount: 10", game.Screen);
        Assert.Equal(2, game.Log.ToString().Split("[GA] shop free_hint_1 failure").Length - 1);

        game.Run("click 1 Free Hint", "wait 0.2");
        var screen = game.Screen;
        // A watched video adds one hint, 10 + 1 = 11, shows the dialog and puts a PointEffect
        // under EffectLocator.
        Assert.Contains("[Ad] interstitial close video_hint Watched", game.Log.ToString());
        Assert.Contains("Canvas/ShopRoot/HintCount: 11", screen);
        Assert.Contains("InfoDialog(Clone)/Title: Hint Point Get!", screen);
        Assert.Contains("InfoDialog(Clone)/Message: You now have 11 hint points.", screen);
        Assert.Contains(Host.ActiveObjects(), go => go.GetComponent<PointEffect>() != null && Host.PathOf(go).Contains("EffectLocator/"));
        Assert.Contains("[GA] shop free_hint_1 success", game.Log.ToString());
        game.Restart();
        // The new hint count survives a restart.
        Assert.Equal(11, ItemPersistanceInfo.Instance.HintItemCount);
    }

    [Fact]
    public void ShopClosesBackToTheGameOrTheResultItCameFrom()
    {
        var game = new Game();
        // With no hints, the hint button opens the shop.
        ItemPersistanceInfo.Instance.HintItemCount = 0;
        game.Start().Run("click StartButton", "wait 1", "click OkButton", "click LEVEL 1", "click Stage1", "wait 1", "click OkButton", "click HintButton", "wait 1");
        Assert.Contains("Canvas/ShopRoot/HintCount: 0", game.Screen);
        game.Run("click CloseButton", "wait 1");
        Assert.Contains("Canvas/GameRoot/BasicHeader/StageName: 1", game.Screen);
        Assert.DoesNotContain("ShopRoot", game.Screen);
        // Closing returns to stage 1 with no Shield object left active.
        Assert.DoesNotContain(Host.ActiveObjects(), go => go.name == "Shield");

        // The drag runs from (-75,0) via (-75,150) and (75,-150) back to (-75,0); the 5-second
        // wait comes before the result dialog's shop button is clicked.
        game.Run("drag -75,0 -75,150 75,-150 -75,0", "wait 5", "click Dialogs/ResultAdDialog(Clone)/ShopButton", "wait 1");
        Assert.Contains("Canvas/ShopRoot/CloseButton [button]", game.Screen);
        game.Run("click CloseButton", "wait 1");
        Assert.DoesNotContain("ShopRoot", game.Screen);
        Assert.Contains("ResultAdDialog(Clone)/NextButton [button]", game.Screen);
        // The screen log shows Shop followed by Result, the screen the shop returned to.
        Assert.Contains("[GA] screen Shop\n[GA] screen Result\n", game.Log.ToString().Replace("\r", ""));
    }

    [Fact]
    public void DailyBonusIsReadyOnFirstBootAndAgainAfterItsInterval()
    {
        // A 5-second interval from the remote settings keeps the timings short.
        WithBonusInterval(5, () =>
        {
            var game = new Game().Start().Run("wait 1");
            // On a first boot the bonus is ready at once.
            Assert.Contains("Canvas/HomeRoot/DailyBonusButton/DailyBonusOn [button]", game.Screen);
            game.Run("click DailyBonusOn", "wait 1");
            var screen = game.Screen;
            Assert.Contains("DailyBonusDialog(Clone)/Title: Daily Bonus", screen);
            // Claiming adds one hint, 10 + 1 = 11, and switches the button to its countdown.
            Assert.Contains("<b>11 </b>", screen);
            Assert.Contains("DailyBonusOff/DailyBonusTime: 00:00:03", screen);
            Assert.DoesNotContain("DailyBonusOn", screen);
            Assert.Contains("[GA] daily_bonus get hint 1", game.Log.ToString());
            Assert.Equal(11, ItemPersistanceInfo.Instance.HintItemCount);

            // The extra 4.5 s pass the 5-second interval, so the button turns on again.
            game.Run("click OkButton", "wait 4.5");
            Assert.Contains("DailyBonusButton/DailyBonusOn [button]", game.Screen);
            Assert.DoesNotContain("DailyBonusDialog", game.Screen);
        });
    }

    [Fact]
    public void DailyBonusOnALaterStartFollowsTheServerTime()
    {
        WithBonusInterval(10, () =>
        {
            using (var server = new TimeServer())
            {
                var start = server.Now;
                var game = new Game().Start().Run("wait 1", "click DailyBonusOn", "wait 1");
                // The stored claim time is the server's time in Unix seconds.
                Assert.Equal(start.ToUnixTimeSec(), PlayerPrefHelper.GetDouble("1line.dailybonus.lastDailyBonusTime"));

                server.Now = start.AddSeconds(2);
                game = game.Restart().Run("wait 0.5");
                // The countdown matches 10 − 2 − 0.5 = 7.5 s left, shown as 00:00:07.
                Assert.Contains("DailyBonusOff/DailyBonusTime: 00:00:07", game.Screen);
                // After 8 s more the bonus is ready again; claiming it restarts the countdown at
                // 10 − 0.5 = 9.5 s, shown as 00:00:09.
                game.Run("wait 8", "click DailyBonusOn", "wait 0.5");
                Assert.Contains("DailyBonusOff/DailyBonusTime: 00:00:09", game.Screen);

                // taken about 10.5 s after `start` by the server clock: 1.5 s of its interval have passed
                server.Now = start.AddSeconds(12);
                game = game.Restart().Run("wait 0.25");
                // 10 − 1.5 − 0.25 = 8.25 s left, shown as 00:00:08.
                Assert.Contains("DailyBonusOff/DailyBonusTime: 00:00:08", game.Screen);

                server.Stop();
                game = game.Restart().Run("wait 1");
                // With no server answering, the bonus button is not shown at all.
                Assert.DoesNotContain("DailyBonus", game.Screen);
            }
        });
    }

    [Fact]
    public void ShopButtonGivesAFreeHintOnceEvery36HoursOfServerTime()
    {
        using (var server = new TimeServer())
        {
            var start = server.Now;
            var game = new Game().Start().Run("wait 1");
            // On a first boot the shop button carries the free-hint badge, and closing the shop
            // grants the hint: 10 + 1 = 11.
            Assert.Contains("ShopButton/ShopBadge/Label: FREE HINT", game.Screen);
            game.Run("click ShopButton", "wait 1", "click CloseButton", "wait 1");
            Assert.Contains("InfoDialog(Clone)/Message: You now have 11 hint points.", game.Screen);
            Assert.DoesNotContain("ShopBadge", game.Screen);

            // 35 hours later by the server clock is too early: there is no badge, no dialog, and
            // the hints stay at 11.
            server.Now = start.AddHours(35);
            game = game.Restart().Run("wait 4");
            Assert.DoesNotContain("ShopBadge", game.Screen);
            game.Run("click ShopButton", "wait 1", "click CloseButton", "wait 1");
            Assert.DoesNotContain("InfoDialog", game.Screen);
            Assert.Equal(11, ItemPersistanceInfo.Instance.HintItemCount);

            // Past 36 hours the badge returns, and the next close gives the 12th hint.
            server.Now = start.AddHours(36).AddMinutes(1);
            game = game.Restart().Run("wait 4");
            Assert.Contains("ShopButton/ShopBadge/Label: FREE HINT", game.Screen);
            game.Run("click ShopButton", "wait 1", "click CloseButton", "wait 1");
            Assert.Contains("InfoDialog(Clone)/Message: You now have 12 hint points.", game.Screen);
            Assert.DoesNotContain("ShopBadge", game.Screen);
        }
    }

    [Fact]
    public void TrackingStartsAndReportsOnStartAndResume()
    {
        var game = new Game();
        var now = DateTime.UtcNow;
        var metrics = MetricsPersistanceInfo.Instance;
        // First boot two days and a minute back makes this day 2; the clear records fall on days
        // 0, 1, 1 and 2.
        metrics.SaveFirstBootTimeIfNotExist(now.AddDays(-2).AddMinutes(-1));
        metrics.AddStageClearRecord(now.AddDays(-2), 0, 0, 0);
        metrics.AddStageClearRecord(now.AddDays(-1), 0, 0, 1);
        metrics.AddStageClearRecord(now.AddDays(-1), 0, 0, 2);
        metrics.AddStageClearRecord(now, 0, 0, 3);
        metrics.Save();
        game.Start().Run("wait 1");
        var log = game.Log.ToString();
        Assert.Contains("[AppsFlyer] init YOUR_APPSFLYER_DEV_KEY", log);
        Assert.Contains("[AppsFlyer] loadConversionData AppsFlyerTrackerCallbacks", log);
        Assert.Contains("[AppsFlyer] trackRichEvent day_2 {day=2}", log);
        Assert.Contains("[OneSignal] StartInit YOUR_ONESIGNAL_APP_ID", log);
        Assert.Contains("[OneSignal] EndInit", log);
        // After Start, the stored status is Organic.
        Assert.Equal(AppsFlyerStatusConst.Organic, MetricsPersistanceInfo.Instance.AppsFlyerStatus);

        // Pause and resume are both logged. Resume reports day 1's two clears as yesterday's count
        // but does not send the day event again.
        game.Run("pause", "resume", "wait 1");
        log = game.Log.ToString().Substring(log.Length);
        Assert.Contains("[IronSource] OnPause", log);
        Assert.Contains("[IronSource] OnResume", log);
        Assert.Contains("[GA] metrics yesterday_play_count 2 2", log);
        Assert.DoesNotContain("trackRichEvent", log);

        game = game.Restart().Run("wait 1");
        log = game.Log.ToString();
        // After the restart, the stored Organic status goes into the config request, and the day_2
        // event is not sent a second time.
        Assert.Contains("config.json?conversion=Organic", log);
        Assert.DoesNotContain("trackRichEvent", log);
        // Records from before the current day are gone after the restart: day 1 reads 0, while day
        // 2 keeps its one clear.
        Assert.Equal(0, MetricsPersistanceInfo.Instance.StageClearCountOfDay(1));
        Assert.Equal(1, MetricsPersistanceInfo.Instance.StageClearCountOfDay(2));
    }
}
