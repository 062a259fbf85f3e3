/*
 * End-to-end tests of the screens around play, each run through Game with a lazily read script
 * whose assertions run between commands. They check the level map (selection, locks, two clicks to
 * start, swiping), the result screen with its cycling other-app tile and link, combos with flower
 * growth, the flowers collection, the tutorial and its Help replay, and the butterflies.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class ScreensTests
    {
        /// <summary>
        /// Format of a map slot line: {0} is the element kind, {1} the slot's level number, and {2}
        /// the child path with its value.
        /// </summary>
        private const string Center = "  {0} Map/BannerOffset/Swipe/Root/Center/Level{1}/{2}";

        [Fact]
        public void LevelMap_SelectsItsPoint_LocksLevels_SelectsThenStarts_AndSwipes()
        {
            // Level 1 is saved with one win and two losses. The checks below expect level 2 open
            // and level 3 locked.
            var game = new Game().Saved("LevelProgress.1.WinAmount", "1", "LevelProgress.1.LostAmount", "2");
            game.Play(Script());

            IEnumerable<string> Script()
            {
                yield return "click Levels";
                yield return "show";
                Assert.Contains("  button Map/MapPoint2 (locked)", game.Shown);
                Assert.Contains(string.Format(Center, "image", 1, "Border: border_active"), game.Shown);
                Assert.Contains(string.Format(Center, "text", 1, "Statistics: Won 1/Lost 2"), game.Shown);
                Assert.Contains(string.Format(Center, "text", 5, "Number: Level 5"), game.Shown);
                Assert.DoesNotContain(string.Format(Center, "image", 2, "Locked: lock"), game.Shown);
                Assert.Contains(string.Format(Center, "image", 3, "Locked: lock"), game.Shown);
                // The selected marker blinks, so its line must differ 0.3 s later.
                var blink = game.ShownLine("image Map/MapPoint1/Selected/Red");
                yield return "wait 0.3";
                yield return "show";
                Assert.NotEqual(blink, game.ShownLine("image Map/MapPoint1/Selected/Red"));

                // A locked level takes no click, so no level click event may be logged.
                yield return "click Center/Level3/Preview";
                yield return "show";
                Assert.DoesNotContain("clickOnLevel", game.Output);
                // The first click on an open level only selects it, and the map stays on screen.
                yield return "click Center/Level2/Preview";
                yield return "show";
                Assert.Contains(string.Format(Center, "image", 2, "Border: border_active"), game.Shown);
                Assert.Equal("screen: Map", game.Shown[0]);

                // Dragging left by 300 pages forward, so slot 1 shows level 6. After dragging
                // back, one click on level 2 starts it.
                yield return "drag Swipe -300";
                yield return "wait 0.5";
                yield return "show";
                Assert.Contains(string.Format(Center, "text", 1, "Number: Level 6"), game.Shown);
                yield return "drag Swipe 300";
                yield return "wait 0.5";
                yield return "click Center/Level2/Preview";
                yield return "wait 0.5";
                yield return "show";
                Assert.Equal("screen: Level", game.Shown[0]);
                Assert.Contains("FirebaseAnalytics. Event level_start, level_number = 2.", game.Output);
            }
        }

        [Fact]
        public void ResultScreen_FollowsTheMode_AndItsOtherAppTileCyclesAndRedirects()
        {
            var game = new Game().Saved("GameState.WasTutorialShown", "1");
            // Seed 2 makes the greedy play lose, so the script opens on the lost state.
            game.Play(Game.StartLevel.Concat(game.Greedy()).Concat(Script()), "--seed", "2");

            IEnumerable<string> Script()
            {
                yield return "wait 2";
                // Continue after a loss opens the new-game screen with TryAgain but no NextLevel.
                // Its other-app tile shows a title and icon, and Download opens that app's store
                // link.
                yield return "click LostState/Continue";
                yield return "wait 0.5";
                yield return "show";
                Assert.Contains("  button NewGame/TryAgain", game.Shown);
                Assert.DoesNotContain("  button NewGame/NextLevel", game.Shown);
                Assert.Contains("  text NewGame/OtherApp/Title: Spider Solitaire", game.Shown);
                Assert.Contains("  icon NewGame/OtherApp/Icon: file:Resources/Web/spider.png", game.Shown);
                yield return "click Download";
                Assert.Contains("Application. OpenURL: https://store.example.com/apps/spider", game.Output);

                // Going back returns to the level with a full remainder of 23; this deal is kept
                // for comparison.
                yield return "click NewGame/Back";
                yield return "wait 0.5";
                yield return "show";
                Assert.Equal("  remainder: 23 cards, top 51:##", game.ShownLine("remainder:"));
                var deal = game.Shown.Where(a => a.StartsWith("  field:")).ToList();
                // Each opening of the new-game screen shows the next app in the tile. Going back
                // keeps the current deal, while TryAgain deals anew.
                yield return "click New";
                yield return "wait 0.5";
                yield return "show";
                Assert.Contains("  text NewGame/OtherApp/Title: Mahjong Tiles", game.Shown);
                yield return "click NewGame/Back";
                yield return "wait 0.5";
                yield return "show";
                Assert.Equal(deal, game.Shown.Where(a => a.StartsWith("  field:")));
                yield return "click New";
                yield return "wait 0.5";
                yield return "show";
                Assert.Contains("  text NewGame/OtherApp/Title: Klondike", game.Shown);
                yield return "click TryAgain";
                yield return "wait 0.5";
                yield return "show";
                Assert.Equal("screen: Level", game.Shown[0]);
                Assert.NotEqual(deal, game.Shown.Where(a => a.StartsWith("  field:")));
            }

            // A broken download keeps the bundled region links.
            var broken = new Game().Saved("GameState.WasTutorialShown", "1");
            // The file holds truncated JSON. The parameters object is read from this game's own
            // load context, so the changed URL applies only to this run.
            var links = Path.Combine(broken.DataPath, "region_links.json");
            File.WriteAllText(links, "{\"products\": [");
            var parameters = broken.Type("Assets.Scripts.Static").GetProperty("GameParameters").GetValue(null);
            parameters.GetType().GetField("RegionLinksUrl").SetValue(parameters, "file:" + links);
            broken.Play(Game.StartLevel.Concat(new[] { "click New", "wait 0.3", "click Download" }));
            // The link opened must then differ from the one the first run got.
            Assert.Contains("Application. OpenURL: https://apps.example.com/apps/spider", broken.Output);
        }

        [Fact]
        public void Combos_CountInARow_AdvanceTheirSounds_GrowAFlower_AndBringAButterfly()
        {
            // Development build so the debug key S can be used. It is pressed ten times, with a
            // show after each press.
            var game = new Game().Saved("GameState.WasTutorialShown", "1").Development();
            game.Play(Game.StartLevel.Concat(Script()));

            IEnumerable<string> Script()
            {
                for (var i = 0; i < 10; i++)
                {
                    yield return "key S";
                    yield return "wait 0.5";
                    yield return "show";
                    // After two presses no streak text is shown; after three it must read 3 in a
                    // row.
                    if (i == 1)
                    {
                        Assert.Null(game.ShownLine("text Level/InARow"));
                    }
                    if (i == 2)
                    {
                        Assert.Equal("  text Level/InARow: 3 in a row", game.ShownLine("text Level/InARow"));
                    }
                }
                // The long streak must have produced these sounds and a butterfly, yet no flower
                // grows while it lasts.
                Assert.Contains("Sounds plays card_play1_5", game.Output);
                Assert.Contains("Sounds plays card_play2_5", game.Output);
                Assert.Contains("Sounds plays butterflyInGameEffect2", game.Output);
                Assert.DoesNotContain("flowerGrown", game.Output);
                var lastPlayed = game.ShownLine("base:").Split(' ').Last();

                // Drawing ends the streak. A flower then grows in full, as flower 5, 8 or 10 at
                // some position.
                yield return "card remainder";
                yield return "wait 0.5";
                yield return "show";
                Assert.Contains("Sounds plays flowerGrownBig", game.Output);
                Assert.Matches(@"^  flowers: flower0(5|8|10)@", game.ShownLine("flowers:"));
                // Takes the flower number from the flowers line ("flower08" gives 8, "flower10"
                // gives 10) and expects it, followed by a comma, in the saved level state.
                Assert.Contains(game.ShownLine("flowers:").Split('@')[0].Split(' ').Last().Replace("flower0", "").Replace("flower", "") + ",", game.Prefs()["LevelStateData.1.Flowers"]);
            }
        }

        [Fact]
        public void FlowersScreen_ShowsUnlockedFlowersFull_AndLockedOnesFaded()
        {
            // Only flower 7 is saved as unlocked. Flower 1 must still show full, and flower 6
            // faded to alpha 0.3.
            var game = new Game().Saved("Flower.7.IsUnlocked", "1");
            game.Play("click FlowersButton\nshow");

            Assert.Equal("screen: Flowers", game.Shown[0]);
            Assert.Contains("  image Flowers/Grid/Flower1/Image: flower01", game.Shown);
            Assert.Contains("  image Flowers/Grid/Flower7/Image: flower07", game.Shown);
            Assert.Contains("  image Flowers/Grid/Flower6/Image: flower06 (alpha 0.3)", game.Shown);
        }

        [Fact]
        public void Tutorial_RunsStepByStepIntoLevelOne_AndAsHelpReturnsToTheMenu()
        {
            // A new game without the tutorial flag, so Start runs the tutorial.
            var game = new Game();
            game.Play(Script());

            IEnumerable<string> Script()
            {
                yield return "click Start";
                yield return "show";
                Assert.Equal("  text Level/Tutorial/Tip: Welcome!", game.ShownLine("text Level/Tutorial/Tip"));
                // A remainder tap during the welcome step is refused. After two seconds another
                // tap is sent and the tip changes.
                yield return "card remainder";
                Assert.Contains("Host. Input is locked: remainder takes no tap.", game.Output);
                yield return "wait 2";
                yield return "card remainder";
                // Four shows 0.2 s apart collect lines with cards marked "~". Card 19 must be
                // among them, and card 20 must not.
                var hidden = new List<string>();
                for (var i = 0; i < 4; i++)
                {
                    yield return "wait 0.2";
                    yield return "show";
                    hidden.AddRange(game.Shown.Where(a => a.Contains("~")));
                }
                Assert.Contains("Tap the blinking card", game.ShownLine("text Level/Tutorial/Tip"));
                Assert.Equal("  remainder: 23 cards, top 51:##", game.ShownLine("remainder:"));
                Assert.Contains(hidden, a => a.Contains(" 19:h6~"));
                Assert.DoesNotContain(hidden, a => a.Contains(" 20:c9~"));

                // The tutorial's four steps are play card 19, undo, play it again, then draw, each
                // given 1.5 s.
                foreach (var step in new[] { "card 19", "card base", "card 19", "card remainder" })
                {
                    yield return step;
                    yield return "wait 1.5";
                }
                yield return "show";
                Assert.Contains("  button Level/Tutorial/FinishState/OK", game.Shown);
                // OK ends the tutorial inside level 1, which is logged as a level start.
                yield return "click OK";
                yield return "wait 0.5";
                Assert.Contains("FirebaseAnalytics. Event level_start, level_number = 1.", game.Output);

                // From the menu, Help replays the same steps, and its OK leads back to the menu
                // instead of into a level.
                yield return "click Buttons/Back";
                yield return "click Map/Back";
                yield return "click Help";
                yield return "wait 2.5";
                foreach (var step in new[] { "card 19", "card base", "card 19", "card remainder" })
                {
                    yield return step;
                    yield return "wait 1.5";
                }
                yield return "click OK";
                yield return "show";
                Assert.Equal("screen: Menu", game.Shown[0]);
            }
        }

        [Fact]
        public void Butterflies_FlyInTheMenu_CircleTheSelectedLevel_AndRiseFromPeaks()
        {
            // Three butterflies fly in the menu and two on the map, and both sets must move within
            // a second.
            var game = new Game().Saved("GameState.WasTutorialShown", "1").Development();
            game.Play(Script());

            IEnumerable<string> Script()
            {
                yield return "show";
                var menu = game.Shown.Where(a => a.StartsWith("  butterfly Menu/")).ToList();
                Assert.Equal(3, menu.Count);
                yield return "wait 1";
                yield return "show";
                Assert.NotEqual(menu, game.Shown.Where(a => a.StartsWith("  butterfly Menu/")));

                yield return "click Levels";
                yield return "show";
                var map = game.Shown.Where(a => a.StartsWith("  butterfly Map/")).ToList();
                Assert.Equal(2, map.Count);
                yield return "wait 1";
                yield return "show";
                Assert.NotEqual(map, game.Shown.Where(a => a.StartsWith("  butterfly Map/")));

                // In the level, key S is pressed up to 28 times, 0.4 s apart, until a level
                // butterfly appears. Its sound must have played by then.
                yield return "click Center/Level1/Preview";
                for (var i = 0; i < 28 && game.Shown.All(a => !a.Contains("LevelButterflies")); i++)
                {
                    yield return "key S";
                    yield return "wait 0.4";
                    yield return "show";
                }
                Assert.Contains("Sounds plays butterflyInGameEffect1", game.Output);
                Assert.Contains(game.Shown, a => a.StartsWith("  butterfly Level/LevelButterflies/Butterfly"));
            }
        }
    }
}
