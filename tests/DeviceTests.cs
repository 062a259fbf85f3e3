/*
 * End-to-end xUnit tests that run the game host through Game, feed it scripted commands, and
 * assert on its printed output, its last shown screen and the saved prefs file. Most scripts are
 * local iterator functions that Play enumerates lazily as the host reads each line. An assertion
 * placed after a "show" therefore runs only when the host, having handled that show, asks for the
 * next command. The tests cover the starting language and switching it, the debug panel opened by
 * a tap gesture, migration of an older data file, and where the Escape key leads from each screen.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class DeviceTests
    {
        /// <summary>
        /// Six taps that alternate between the left side (x 100) and the right side (x 1800) at
        /// height 500. Even indexes 0, 2 and 4 give the left tap, and 1, 3 and 5 give the right
        /// one.
        /// </summary>
        private static readonly string[] Gesture = Enumerable.Range(0, 6).Select(a => a % 2 == 0 ? "tap 100 500" : "tap 1800 500").ToArray();

        /// <summary>
        /// Card tokens of the field and base rows of the last show. Splitting "  base: 51:x" on
        /// single spaces gives two empty strings, then the label, then the cards, so Skip(3) keeps
        /// only the card tokens.
        /// </summary>
        private static IEnumerable<string> Faces(Game game) => game.Shown.Where(a => a.StartsWith("  field:") || a.StartsWith("  base:")).SelectMany(a => a.Split(' ').Skip(3));

        [Fact]
        public void Localization_StartsInTheDeviceLanguage_AndSwitchesTextsAndFaces()
        {
            // The LANG value passed here makes the game start in German, and the saved flag marks
            // the tutorial as already seen.
            var german = new Game(language: "de_DE.UTF-8").Saved("GameState.WasTutorialShown", "1");
            // The second show is the level, so Shown holds the level's lines; the German map text
            // from the first show is therefore searched for in Output instead.
            german.Play(new[] { "click Levels", "show", "click Center/Level1/Preview", "wait 0.5", "show" });
            Assert.Contains("  text Map/BannerOffset/Swipe/Root/Center/Level1/Statistics: Gewonnen 0/Verloren 0", german.Output);
            // In German, some face tokens carry a second, parenthesised code after the usual one.
            // The third check expects a face with no such suffix.
            Assert.Contains(Faces(german), a => a.Contains("h11(h01)"));
            Assert.Contains(Faces(german), a => a.Contains("h12(h02)"));
            Assert.Contains(Faces(german), a => a.EndsWith(":h13"));

            // A Development build is needed because the language is switched from the debug panel
            // that Gesture opens. This run starts in the default English locale.
            var game = new Game().Saved("GameState.WasTutorialShown", "1").Development();
            // Script is enumerated lazily, so its first assertion runs after the StartLevel show
            // has been handled.
            game.Play(Game.StartLevel.Concat(Script()));

            IEnumerable<string> Script()
            {
                // Before any switch, a face ends in its plain code with no parenthesised part.
                Assert.Contains(Faces(game), a => a.EndsWith(":h11"));
                foreach (var tap in Gesture)
                {
                    yield return tap;
                }
                // Picks French in the debug panel. The show that follows must then carry the
                // French face codes.
                yield return "click French";
                yield return "show";
                Assert.Contains(Faces(game), a => a.Contains("h11(h03)"));
                Assert.Contains(Faces(game), a => a.Contains("h13(h04)"));
                // The new-game screen is opened so a localised button text can be read; the wait
                // lets it appear before the show.
                yield return "click New";
                yield return "wait 0.3";
                yield return "show";
                Assert.Equal("  text NewGame/TryAgain: Réessayer", game.ShownLine("text NewGame/TryAgain"));
                // Moves the language dropdown to position 3, which the check below expects to give
                // Italian. The screen is then closed and opened again before the button text is
                // read.
                yield return "slide LanguageDropdown 3";
                yield return "click NewGame/Back";
                yield return "click New";
                yield return "wait 0.3";
                yield return "show";
                Assert.Equal("  text NewGame/TryAgain: Riprova", game.ShownLine("text NewGame/TryAgain"));
            }
        }

        [Fact]
        public void DebugPanel_OpensByGesture_InDevelopmentBuildsOnly_AndRunsItsTools()
        {
            // Without Development(), the same gesture must leave no debug panel in the show.
            var production = new Game();
            production.Play(Gesture.Append("show"));
            Assert.DoesNotContain(production.Shown, a => a.Contains("DebugPanel"));

            var game = new Game().Saved("GameState.WasTutorialShown", "1").Development();
            game.Play(Script());

            IEnumerable<string> Script()
            {
                yield return "show";
                // The panel is absent before the gesture, so its presence after the taps shows
                // that the gesture opened it.
                Assert.DoesNotContain(game.Shown, a => a.Contains("DebugPanel"));
                foreach (var tap in Gesture)
                {
                    yield return tap;
                }
                yield return "show";
                // The log text is kept so the check after the tools can prove they added entries
                // to it.
                var log = game.ShownLine("text DebugPanel/Logs");
                Assert.Contains("1. FacebookManager.", log);
                // After unlocking all flowers, no flower image on the flowers screen may carry the
                // alpha suffix that marks a faded one.
                yield return "click UnlockAllFlowers";
                yield return "click FlowersButton";
                yield return "show";
                Assert.DoesNotContain(game.Shown, a => a.Contains("(alpha"));
                Assert.NotEqual(log, game.ShownLine("text DebugPanel/Logs"));
                // Resetting fades flower 6 again. The flowers screen is left and reopened so the
                // show reflects the reset.
                yield return "click ResetFlowers";
                yield return "click Flowers/Back";
                yield return "click FlowersButton";
                yield return "show";
                Assert.Contains("  image Flowers/Grid/Flower6/Image: flower06 (alpha 0.3)", game.Shown);
                yield return "click Flowers/Back";
                yield return "click UnlockAllLevels";
                yield return "click Levels";
                yield return "show";
                Assert.DoesNotContain(game.Shown, a => a.Contains("Locked"));
                // After all levels are locked, the map is left and reopened, and level 2 must
                // carry a lock again.
                yield return "click LockAllLevels";
                yield return "click Map/Back";
                yield return "click Levels";
                yield return "show";
                Assert.Contains(game.Shown, a => a.Contains("Level2/Locked"));

                yield return "click Center/Level1/Preview";
                yield return "wait 0.5";
                // Each solver, cheat and key step gets half a second so its effect settles before
                // the next step.
                foreach (var step in new[] { "click SolveStep", "click CheatStep", "key S", "key Q", "key W", "key E", "key R" })
                {
                    yield return step;
                    yield return "wait 0.5";
                }
                yield return "click FieldScaleUp";
                yield return "click ShadowsOff";
                yield return "show";
                // The base row must now hold four cards; a line with n cards splits into n + 3
                // parts.
                Assert.Equal(4, game.ShownLine("base:").Split(' ').Length - 3);
                // Nothing earlier in this run chooses a language, so these log lines must come
                // from the debug steps above.
                Assert.Contains("LocalizationManager. Language: German.", game.Output);
                Assert.Contains("LocalizationManager. Language: Italian.", game.Output);
                Assert.Equal("  field scale 1.05, shadows None", game.ShownLine("field scale"));
                yield return "click FieldScaleDown";
                yield return "click ShadowsOn";
                // Given four seconds, the win animation must clear the field and empty the
                // remainder.
                yield return "click WinAnimation2";
                yield return "wait 4";
                yield return "show";
                Assert.Equal("  field scale 0.997, shadows Hard", game.ShownLine("field scale"));
                Assert.DoesNotContain(game.Shown, a => a.StartsWith("  field:"));
                Assert.Equal("  remainder: 0 cards", game.ShownLine("remainder:"));

                // In preview mode, one right-side tap starts level 2. The level screen then shows
                // neither the panel nor any ad line.
                yield return "click PreviewMode";
                yield return "tap 1800 500";
                yield return "wait 0.5";
                yield return "show";
                Assert.Contains("FirebaseAnalytics. Event level_start, level_number = 2.", game.Output);
                Assert.DoesNotContain(game.Shown, a => a.Contains("DebugPanel") || a.StartsWith("  ad "));
            }
        }

        [Fact]
        public void Migration_ReadsTheOldDataFileOnce()
        {
            var game = new Game();
            // An old-format data file in which level 3 was last played, level 1 was lost twice and
            // won once, and level 2 was won four times.
            File.WriteAllText(Path.Combine(game.DataPath, "data.xml"),
                "<data><header lastPlayedLevel=\"3\"/><level number=\"1\" timesLost=\"2\" timesWon=\"1\"/><level number=\"2\" timesLost=\"0\" timesWon=\"4\"></level></data>");
            game.Play("click Levels\nshow");

            Assert.Contains("DataMigrator. Device has old data file. Starting migration.", game.Output);
            // Level 3 has no entry in the file, so it shows zero stats, yet it becomes the
            // selected level. No ad or banner-removal line may appear.
            Assert.Contains("  text Map/BannerOffset/Swipe/Root/Center/Level3/Statistics: Won 0/Lost 0", game.Shown);
            Assert.Contains("  image Map/BannerOffset/Swipe/Root/Center/Level3/Border: border_active", game.Shown);
            Assert.DoesNotContain(game.Shown, a => a.StartsWith("  ad ") || a.Contains("RemoveBanner"));
            // The migrated counts land in prefs as LevelProgress.<number>.LostAmount and
            // WinAmount. Migration also unlocks flower 6 and marks the tutorial seen.
            var prefs = game.Prefs();
            Assert.Equal("2", prefs["LevelProgress.1.LostAmount"]);
            Assert.Equal("4", prefs["LevelProgress.2.WinAmount"]);
            Assert.Equal("1", prefs["Flower.6.IsUnlocked"]);
            Assert.Equal("1", prefs["GameState.WasTutorialShown"]);

            // A second game on the same folder finds the old file still present but skips it.
            // Level 2's four wins come back from prefs.
            var again = new Game(game.DataPath);
            again.Play("click Levels\nclick Center/Level2/Preview\nshow");
            Assert.Contains("DataMigrator. Device has old data file. Was migrated before.", again.Output);
            Assert.Contains("  text Map/BannerOffset/Swipe/Root/Center/Level2/Statistics: Won 4/Lost 0", again.Shown);
        }

        [Fact]
        public void BackKey_GoesWhereEachScreenSays_AndIsIgnoredOnALevelsResult()
        {
            var game = new Game().Saved("GameState.WasTutorialShown", "1");
            var screens = new List<string>();
            // The seed fixes the deal so the run repeats; the result check below accepts either a
            // won or a lost result.
            game.Play(Script(), "--seed", "2");

            // Presses Escape, shows, and records the screen name. The Add runs only when the host
            // asks for the command after that show.
            IEnumerable<string> Back()
            {
                yield return "key Escape";
                yield return "show";
                screens.Add(game.Shown[0]);
            }

            IEnumerable<string> Script()
            {
                // Each of these four screens, opened from the menu, must lead back to the menu.
                foreach (var open in new[] { "click OptionsButton", "click FlowersButton", "click Levels", "click Help" })
                {
                    yield return open;
                    foreach (var command in Back()) yield return command;
                }
                Assert.Equal(Enumerable.Repeat("screen: Menu", 4), screens);
                // Escape on the menu itself sends the game to the background instead of changing
                // screen.
                foreach (var command in Back()) yield return command;
                Assert.Contains("Android. The game moved to the background.", game.Output);

                // From the new-game screen opened over a level, Escape returns to the level.
                foreach (var command in Game.StartLevel.Concat(new[] { "click New", "wait 0.3" }).Concat(Back())) yield return command;
                Assert.Equal("screen: Level", screens.Last());
                // After the greedy player ends the deal and five seconds pass, Escape on the
                // result must leave the level screen in place.
                foreach (var command in game.Greedy().Append("wait 5").Concat(Back())) yield return command;
                Assert.Equal("screen: Level", screens.Last());
                // Exactly one result button is present. Its name is the last token of the line,
                // e.g. "  button Level/LostState/PlayAgain" gives "Level/LostState/PlayAgain".
                var result = game.Shown.Single(a => a.EndsWith("State/PlayAgain") || a.EndsWith("WonState/Continue"));
                yield return "click " + result.Split(' ').Last();
                yield return "wait 0.5";
                foreach (var command in Back()) yield return command;
                // Once the result is dismissed, Escape from the level goes to the map.
                Assert.Equal("screen: Map", screens.Last());
            }
        }
    }
}
