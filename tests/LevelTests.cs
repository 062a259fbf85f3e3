/*
 * End-to-end tests of play inside a level. Each starts with StartLevel and then a lazily read
 * script whose assertions run between commands. Field and Row read the four field rows from the
 * last show, where each card is an id:face token and "##" marks a face-down card. The tests cover
 * the opening deal, a refused move, drawing and uncovering, undo, a win, a loss, and resuming a
 * level left by a previous game on the same data folder.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Tests
{
    public class LevelTests
    {
        /// <summary>
        /// Field rows in shown order, top row first. Row drops the two empty strings and the label
        /// so only card tokens remain.
        /// </summary>
        private static List<string> Field(Game game) => game.Shown.Where(a => a.StartsWith("  field:")).ToList();

        private static string[] Row(Game game, int row) => Field(game)[row].Split(' ').Skip(3).ToArray();

        [Fact]
        public void Deal_Moves_FlipsAWrongCard_Draws_AndOpensUncoveredCards()
        {
            var game = new Game();
            game.Play(Game.StartLevel.Concat(Script()));

            IEnumerable<string> Script()
            {
                // The rows hold 3, 6, 9 and 10 cards, 28 on the field in all. With 1 base card and
                // 23 in the remainder, that makes 52.
                Assert.Equal(new[] { 3, 6, 9, 10 }, Field(game).Select(a => a.Split(' ').Length - 3));
                // Only the bottom row starts face up; all cards in the upper three rows are face
                // down.
                Assert.All(Row(game, 3), a => Assert.DoesNotContain("##", a));
                Assert.All(Field(game).Take(3).SelectMany(a => a.Split(' ').Skip(3)), a => Assert.Contains("##", a));
                Assert.Equal(1, game.ShownLine("base:").Split(' ').Length - 3);
                Assert.Equal("  remainder: 23 cards, top 51:##", game.ShownLine("remainder:"));

                // Picks a face-up bottom card that fails the same rank test NextMove applies
                // against the top base card, so the tap must be refused.
                var wrong = Row(game, 3).First(a => System.Math.Abs(Game.Rank(a) - Game.Rank(game.ShownLine("base:").Split(' ').Last())) % 12 != 1);
                yield return "card " + wrong.Split(':')[0];
                yield return "wait 0.5";
                yield return "show";
                Assert.Contains("AudioSource. Sounds plays card_cant_move", game.Output);
                // The refused card stays in the bottom row, and the refusal sound is logged.
                Assert.Contains(wrong, Row(game, 3));

                // A draw moves the remainder's top card, id 51, onto the base and leaves 22 cards
                // with card 50 on top. The base line must then end with card 51 and its face.
                yield return "card remainder";
                yield return "wait 0.5";
                yield return "show";
                Assert.Equal("  remainder: 22 cards, top 50:##", game.ShownLine("remainder:"));
                Assert.EndsWith(" 51:" + game.ShownLine("base:").Split(':').Last(), game.ShownLine("base:"));

                // Plays greedily until some card in the third row turns face up.
                foreach (var command in game.Greedy(g => Row(g, 2).Any(a => !a.Contains("##"))))
                {
                    yield return command;
                }
                var opened = Row(game, 2).First(a => !a.Contains("##"));
                var id = int.Parse(opened.Split(':')[0]);
                // By this check, a third-row card with id k lies under bottom cards k + 9 and k +
                // 10 (e.g. 9 under 18 and 19), and both must be gone once k is open.
                Assert.DoesNotContain(Row(game, 3), a => a.StartsWith((id + 9) + ":") || a.StartsWith((id + 10) + ":"));
            }
        }

        [Fact]
        public void Undo_ReturnsTheLastMoveOnce_FromTheFieldOrTheRemainder()
        {
            var game = new Game();
            game.Play(Game.StartLevel.Concat(Script()));

            IEnumerable<string> Script()
            {
                // Greedy stops as soon as the next move is no longer a draw, leaving a field move
                // to make and then undo.
                foreach (var command in game.Greedy(g => g.NextMove() != "card remainder"))
                {
                    yield return command;
                }
                var before = Field(game);
                var move = game.NextMove();
                yield return move;
                yield return "wait 0.7";
                yield return "show";
                // The moved card's id must now appear on the base line.
                Assert.Contains(" " + move.Split(' ')[1] + ":", game.ShownLine("base:"));
                // Tapping the base undoes. The second tap must change nothing, and the undo event
                // must be logged exactly once; splitting on it gives one more part than there are
                // occurrences.
                yield return "card base";
                yield return "wait 1";
                yield return "show";
                Assert.Equal(before, Field(game));
                yield return "card base";
                yield return "wait 1";
                yield return "show";
                Assert.Equal(before, Field(game));
                Assert.Single(game.Output.Split("Event ClickOnUndo").Skip(1));

                // Undoing a draw must restore both the remainder line and the base line to their
                // state before the draw.
                var remainder = game.ShownLine("remainder:");
                var baseLine = game.ShownLine("base:");
                yield return "card remainder";
                yield return "wait 0.7";
                yield return "card base";
                yield return "wait 1";
                yield return "show";
                Assert.Equal(remainder, game.ShownLine("remainder:"));
                Assert.Equal(baseLine, game.ShownLine("base:"));
            }
        }

        [Fact]
        public void Win_SavesProgressAndStreak_UnlocksTheNextLevelAndTheRewardFlower()
        {
            var game = new Game();
            // WinLevel plays greedy deals until one is won and taps the remainder during the win
            // animation. The host must report that tap as locked out.
            game.Play(Game.StartLevel.Concat(game.WinLevel(tapWhileWinning: "card remainder")).Concat(Script()));

            IEnumerable<string> Script()
            {
                Assert.Contains("Host. Input is locked: remainder takes no tap.", game.Output);
                Assert.Contains("  button Level/WonState/Continue", game.Shown);
                Assert.Contains("  text Level/UnlockedFlower/FlowerText: New flower: Orchid", game.Shown);
                Assert.Contains("FirebaseAnalytics. Event level_won, level_number = 1.", game.Output);
                // A win sets the level's win count and the streak to 1, unlocks flower 6, and
                // clears the saved in-progress state.
                var prefs = game.Prefs();
                Assert.Equal("1", prefs["LevelProgress.1.WinAmount"]);
                Assert.Equal("1", prefs["GameState.WinsInARow"]);
                Assert.Equal("1", prefs["Flower.6.IsUnlocked"]);
                Assert.False(prefs.ContainsKey("LevelStateData.1"));
                // Continue leads to the new-game screen. From there, NextLevel opens the map with
                // level 2 unlocked and showing no stats yet.
                yield return "click Continue";
                yield return "wait 1";
                yield return "show";
                Assert.Equal("screen: NewGame", game.Shown[0]);
                yield return "click NextLevel";
                yield return "show";
                Assert.Contains("  text Map/BannerOffset/Swipe/Root/Center/Level2/Statistics: Won 0/Lost 0", game.Shown);
                Assert.DoesNotContain("  image Map/BannerOffset/Swipe/Root/Center/Level2/Locked: lock", game.Shown);
            }
        }

        [Fact]
        public void Lose_CountsTheLoss_ResetsTheStreak_AndTryAgainDealsAnew()
        {
            var game = new Game();
            // With seed 2, the greedy player runs out of moves and loses level 1.
            game.Play(Game.StartLevel.Concat(Script()), "--seed", "2");

            IEnumerable<string> Script()
            {
                foreach (var command in game.Greedy())
                {
                    yield return command;
                }
                // The wait lets the lost state appear before the show.
                yield return "wait 2";
                yield return "show";
                Assert.Contains("  button Level/LostState/PlayAgain", game.Shown);
                Assert.Contains("FirebaseAnalytics. Event level_lost, level_number = 1.", game.Output);
                // A loss is counted once, resets the streak to 0, and clears the saved in-progress
                // state.
                var prefs = game.Prefs();
                Assert.Equal("1", prefs["LevelProgress.1.LostAmount"]);
                Assert.Equal("0", prefs["GameState.WinsInARow"]);
                Assert.False(prefs.ContainsKey("LevelStateData.1"));

                // PlayAgain deals afresh, with a full remainder of 23 and no lost state left.
                yield return "click LostState/PlayAgain";
                yield return "wait 0.5";
                yield return "show";
                Assert.Equal("  remainder: 23 cards, top 51:##", game.ShownLine("remainder:"));
                Assert.DoesNotContain(game.Shown, a => a.Contains("LostState"));
            }
        }

        [Fact]
        public void Resume_BringsBackTheLeftLevel_WithItsFlowersAndItsLastMove()
        {
            var first = new Game();
            first.Play(Game.StartLevel.Concat(Script()));
            // Read after Play returns, so it holds the last show of the first run.
            var shown = first.Shown;

            IEnumerable<string> Script()
            {
                foreach (var command in first.Greedy(g => g.NextMove() != "card remainder"))
                {
                    yield return command;
                }
                // One field move and then a draw, so the last move to undo is the draw.
                yield return first.NextMove();
                yield return "wait 0.7";
                yield return "card remainder";
                yield return "wait 0.7";
                yield return "show";
            }

            // A fresh game on the same folder starts with new process state, so starting level 1
            // must restore the saved deal rather than deal anew.
            var second = new Game(first.DataPath);
            second.Play(Game.StartLevel.Concat(Resumed()));

            IEnumerable<string> Resumed()
            {
                Assert.NotNull(second.ShownLine("flowers:"));
                // The field, base, remainder and flower lines must match the first run's last
                // show.
                Assert.Equal(shown.Where(a => a.StartsWith("  field:") || a.StartsWith("  base:") || a.StartsWith("  remainder:") || a.StartsWith("  flowers:")),
                    second.Shown.Where(a => a.StartsWith("  field:") || a.StartsWith("  base:") || a.StartsWith("  remainder:") || a.StartsWith("  flowers:")));
                // Index 3 of "  remainder: 22 cards, ..." split on spaces is the card count, here
                // 22.
                var remainder = int.Parse(second.ShownLine("remainder:").Split(' ')[3]);
                // Undo still works after resuming and returns the drawn card, so the remainder
                // grows by one.
                yield return "card base";
                yield return "wait 1";
                yield return "show";
                Assert.StartsWith("  remainder: " + (remainder + 1) + " cards", second.ShownLine("remainder:"));
            }
        }
    }
}
