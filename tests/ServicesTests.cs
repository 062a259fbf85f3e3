/*
 * Drives a Game harness with command scripts and checks its log (Output), the listing printed by
 * show (Shown) and saved preferences (Prefs). Saved presets preference keys before a run. A second
 * Game built on an earlier DataPath replays against the data that run left. Some tests append a
 * local iterator to the script, so assertions between its yields run partway through playback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Tests
{
    public class ServicesTests
    {
        [Fact]
        public void Options_SaveAndApplyTheVolumes_SoundOffIsKept_AndMusicFollowsTheScreen()
        {
            var first = new Game().Saved("GameState.WasTutorialShown", "1");
            // The music slider goes to 0.5 and the sound slider to 0.25, and SoundOff is clicked
            // inside a level before a remainder card is played.
            first.Play(new[] { "click OptionsButton", "slide MusicVolume 0.5", "slide SoundsVolume 0.25", "click Options/Back",
                "wait 8", "click Levels", "click Center/Level1/Preview", "click SoundOff", "card remainder" });
            var output = first.Output;
            // Order is checked: the intro loop starts before the in-game loop, and the level map
            // loop starts before the last in-game loop.
            Assert.True(output.IndexOf("Music plays introLoop") < output.IndexOf("Music plays inGameLoop, volume 0.3"));
            Assert.Contains("Music plays levelMapLoop, volume 0.3", output);
            Assert.True(output.IndexOf("Music plays levelMapLoop") < output.LastIndexOf("Music plays inGameLoop"));
            // gameStart plays before SoundOff and is unmuted; the remainder card after it is
            // muted.
            Assert.Contains("Sounds plays gameStart, volume 0.25.", output);
            Assert.Contains("Sounds plays cardOnRemainderOpen, volume 0.25, muted.", output);

            // A fresh Game on the first run's DataPath shows what persisted: both slider values,
            // and the muted state, which mutes gameStart until SoundOn is clicked.
            var second = new Game(first.DataPath);
            second.Play("click OptionsButton\nshow\nclick Options/Back\nclick Levels\nclick Center/Level1/Preview\nclick SoundOn\ncard remainder");
            Assert.Contains("  slider Options/MusicVolume: 0.5", second.Output);
            Assert.Contains("  slider Options/SoundsVolume: 0.25", second.Output);
            Assert.Contains("Sounds plays gameStart, volume 0.25, muted.", second.Output);
            Assert.Contains("Sounds plays cardOnRemainderOpen, volume 0.25.", second.Output);
        }

        [Fact]
        public void Ads_BannerAndLayoutsFollowItsPlace_CenterBannerOnTheResult_InterstitialFirst()
        {
            var wide = new Game();
            // A 2436x1125 screen gives a top banner with a RemoveBannerTop button.
            wide.Play(new[] { "show" }, "--screen", "2436x1125");
            Assert.Contains("  ad BannerPlacementId TopCenter", wide.Shown);
            Assert.Contains("  button Panel/RemoveBannerTop", wide.Shown);

            // Seeds are tried from 1 upward until one logs a BottomCenter alignment. Each seed
            // before it must use the NoBanner menu layout. The bottom seed must show the bottom
            // banner, its Start button and RemoveBannerBottom.
            for (var seed = 1; ; seed++)
            {
                var game = new Game().Saved("GameState.WasTutorialShown", "1");
                game.Play(new[] { "show" }, "--seed", seed.ToString());
                if (game.Output.Contains("alignment: BottomCenter"))
                {
                    Assert.Contains("  ad BannerPlacementId BottomCenter", game.Shown);
                    Assert.Contains("  button Menu/BottomBanner/Start", game.Shown);
                    Assert.Contains("  button Panel/RemoveBannerBottom", game.Shown);
                    break;
                }
                Assert.Contains("  button Menu/NoBanner/Start", game.Shown);
            }

            var result = new Game().Saved("GameState.WasTutorialShown", "1");
            result.Play(Game.StartLevel.Concat(Script()), "--screen", "2436x1125");

            // As an iterator, the code before each yield runs only when Play requests the next
            // command, so these assertions see the state the earlier commands produced.
            IEnumerable<string> Script()
            {
                Assert.Contains("  ad BannerPlacementId TopCenter", result.Shown);
                Assert.DoesNotContain(result.Shown, a => a.StartsWith("  ad CenterBannerId"));
                yield return "click New";
                yield return "wait 0.5";
                yield return "show";
                // After New and half a second, the interstitial is shown before its resume
                // callback. The NewGame screen swaps the top banner for a center banner, and going
                // back swaps them again.
                Assert.True(result.Output.LastIndexOf("Show placement InterstitialId") < result.Output.LastIndexOf("OnResumeAfterAd: InterstitialId"));
                Assert.Equal("screen: NewGame", result.Shown[0]);
                Assert.Contains(result.Shown, a => a.StartsWith("  ad CenterBannerId"));
                Assert.DoesNotContain(result.Shown, a => a.StartsWith("  ad BannerPlacementId"));
                yield return "click NewGame/Back";
                yield return "wait 0.5";
                yield return "show";
                Assert.DoesNotContain(result.Shown, a => a.StartsWith("  ad CenterBannerId"));
                Assert.Contains("  ad BannerPlacementId TopCenter", result.Shown);
                yield return "click RemoveBannerTop";
                yield return "wait 1";
                // The remove-ads button logs its click event and a store purchase that answers
                // unpaid.
                Assert.Contains("FirebaseAnalytics. Event ClickOnRemoveAds_X.", result.Output);
                Assert.Contains("Store. Purchase com.example.solitaire.removeads: unpaid.", result.Output);
            }
        }

        [Fact]
        public void RemoveAds_UnpaidFails_PaidRemovesAdsEverywhere_AndRestoreReports()
        {
            var unpaid = new Game();
            // With no paid answer, both purchase and restore fail. Loading... appears in the log
            // at the first show but is gone from the listing after wait 1.
            unpaid.Play("click OptionsButton\nclick Options/RemoveAds\nshow\nwait 1\nshow\nclick Restore\nwait 0.2");
            Assert.Contains("  text Loading: Loading...", unpaid.Output);
            Assert.DoesNotContain("  text Loading: Loading...", unpaid.Shown);
            Assert.Contains("FirebaseAnalytics. Event PurchaseRemoveAds_Failed.", unpaid.Output);
            Assert.Contains("FirebaseAnalytics. Event Restore_Failed.", unpaid.Output);

            var paid = new Game().Development();
            // Reflection calls the static AnswerPaid on the store type before playback; after
            // that, the purchase and restore below log success.
            paid.Type("UnityEngine.Purchasing.StoreStandIn").GetMethod("AnswerPaid").Invoke(null, null);
            // Seven taps alternate x=100 and x=1800 at y=500. Indices 0, 2, 4 and 6 tap left and
            // 1, 3 and 5 tap right, so the gesture starts and ends on the left.
            var gesture = Enumerable.Range(0, 7).Select(a => a % 2 == 0 ? "tap 100 500" : "tap 1800 500");
            paid.Play(new[] { "show", "click OptionsButton", "click Options/RemoveAds", "wait 1", "show" }
                .Concat(gesture).Concat(new[] { "click ClearPurchase", "click Options/Back", "click OptionsButton", "click Restore", "wait 0.2", "show" }));
            // The banner is logged at the first show and then removed from view after the
            // purchase. The final listing has no ads, RemoveAds or Restore.
            Assert.Contains("  ad BannerPlacementId", paid.Output);
            Assert.Contains("FirebaseAnalytics. Event PurchaseRemoveAds_Success.", paid.Output);
            Assert.Contains("AATKit. Remove placement from view: BannerPlacementId.", paid.Output);
            Assert.Contains("FirebaseAnalytics. Event Restore_Success.", paid.Output);
            Assert.Equal("1", paid.Prefs()["GameState.IsAdsRemoved"]);
            Assert.DoesNotContain(paid.Shown, a => a.StartsWith("  ad ") || a.Contains("Options/RemoveAds") || a.Contains("Options/Restore"));

            // Reloading the same data shows the removal was saved: ads are skipped at startup.
            var later = new Game(paid.DataPath);
            later.Play("show");
            Assert.Contains("AdNetworksManager. Ads was removed. Will not activate ads.", later.Output);
            Assert.DoesNotContain(later.Shown, a => a.StartsWith("  ad "));
        }

        [Fact]
        public void Review_IsAskedOnItsLevel_AndTheRatePanelOpensTheReviewUrl()
        {
            var game = new Game().Saved("GameState.WasTutorialShown", "1", "GameState.CurrentLevelNumber", "5",
                "LevelProgress.1.WinAmount", "1", "LevelProgress.2.WinAmount", "1", "LevelProgress.3.WinAmount", "1", "LevelProgress.4.WinAmount", "1");
            // Repeat yields the same four-command array three times, and SelectMany flattens it
            // into twelve commands. These open and leave NewGame three times before the level is
            // won.
            var cycle = Enumerable.Repeat(new[] { "click New", "wait 0.3", "click NewGame/Back", "wait 0.3" }, 3).SelectMany(a => a);
            game.Play(new[] { "click Levels", "click Center/Level5/Preview", "wait 0.5" }.Concat(cycle).Concat(game.WinLevel()).Concat(Script()));

            // After Continue the rate panel shows at once, but the review popup logs only after a
            // further two seconds. Star5 and RateButton then open the review URL.
            IEnumerable<string> Script()
            {
                yield return "click Continue";
                yield return "show";
                Assert.Contains("ReviewManager. DoFirstAttempt. Level 5 solved.", game.Output);
                Assert.DoesNotContain("ReviewManager. Show review popup.", game.Output);
                Assert.Contains("  button NewGame/Rate/Stars/Star5", game.Shown);
                Assert.DoesNotContain(game.Shown, a => a.Contains("OtherApp"));
                yield return "wait 2";
                Assert.Contains("ReviewManager. Show review popup.", game.Output);
                yield return "click Star5";
                yield return "wait 0.6";
                yield return "click RateButton";
                Assert.Contains("Application. OpenURL: https://apps.apple.com/app/id000000000?action=write-review", game.Output);
            }
        }

        [Fact]
        public void CustomerService_OpensAMailWithTheFilledBody()
        {
            var game = new Game().Saved("GameState.WasTutorialShown", "1");
            game.Play(Game.StartLevel.Concat(new[] { "click New", "wait 0.3", "click CustomerService" }));

            // Single requires exactly one mailto line and throws if there are none or several.
            var mail = game.Output.Split('\n').Single(a => a.StartsWith("Application. OpenURL: mailto:"));
            // The body is percent-encoded (%20 space, %2C comma, %3A colon, %0A newline), so each
            // field sits on its own line.
            Assert.StartsWith("Application. OpenURL: mailto:support@example.com?subject=Customer%20service&body=Hello%2C", mail);
            Assert.Contains("%0AVersion%3A%201.0%0A", mail);
            Assert.Contains("%0AGame%20language%3A%20en-US%0A", mail);
            Assert.Contains("%0AFull%20version%3A%20not%20active", mail);
            Assert.DoesNotContain("{", mail);
        }

        [Fact]
        public void Analytics_LogsButtonsAndGameEvents_AndCountsSessionsAndRetention()
        {
            // The first launch is dated 31 hours ago, which is inside the 24 to 48 hour second day
            // and the 48-hour window. It is stored as the ToBinary long in text.
            var firstLaunch = DateTime.UtcNow.AddHours(-31).ToBinary().ToString();
            // Saved counts of 3 sessions and 59 minutes become 4 sessions at this launch, and 60
            // minutes after the closing wait 61. This crosses the thresholds checked below.
            var game = new Game().Saved("GameState.WasTutorialShown", "1", "FirebaseAnalyticsManager.IsFirstLaunch", "0",
                "FirebaseAnalyticsManager.FirstLaunchDate", firstLaunch, "FirebaseAnalyticsManager.SessionsAmount", "3",
                "FirebaseAnalyticsManager.PlayTimeInMinutes", "59");
            game.Play(new[] { "click OptionsButton", "click Options/Back", "click FlowersButton", "click Flowers/Back", "click Start",
                "click Center/Level1/Preview", "card remainder", "wait 0.5", "card base", "click SoundOff", "click SoundOn", "click New", "wait 0.3", "click NewGame/Back", "wait 61" });

            foreach (var name in new[] { "login", "clickOnOptions", "clickOnFlowers", "clickOnStart", "ClickOnUndo", "clickOnMuteOFF", "clickOnMuteON",
                "clickOnNew", "FullScreenAdImpression", "clickOnBack_NewGame", "SecondDayRetention_yes", "FourSessionsIn48hours_yes" })
            {
                Assert.Contains("FirebaseAnalytics. Event " + name + ".", game.Output);
            }
            Assert.Contains("FirebaseAnalytics. Event level_start, level_number = 1.", game.Output);
            Assert.Contains("FirebaseAnalytics. Event OneHourPlaytime_in48hours.", game.Output);
            Assert.Equal("4", game.Prefs()["FirebaseAnalyticsManager.SessionsAmount"]);
            Assert.Equal("60", game.Prefs()["FirebaseAnalyticsManager.PlayTimeInMinutes"]);
            Assert.Equal("1", game.Prefs()["FirebaseAnalyticsManager.WasSecondDayRetention"]);
        }
    }
}
