/*
 * Starts a Game with no saved data, checks that the old-data migration check logs before layout,
 * and checks that the menu shows the NoBanner Start button.
 */
using System.Linq;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void StartupScene_ChecksMigration_ThenShowsTheMenu()
        {
            var game = new Game();
            var output = game.Play("show");

            Assert.True(output.IndexOf("DataMigrator. Device doesn't have old data file.") < output.IndexOf("Layout screen type"));
            Assert.Equal("screen: Menu", game.Shown[0]);
            Assert.Contains("  button Menu/NoBanner/Start", game.Shown);
        }
    }
}
