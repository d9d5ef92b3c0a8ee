using Xunit;

namespace Restaurant.Tests
{
    public class StartTests
    {
        // The start as a player sees it: intro, title, guest account, Loading, and the Main scene built from the user's data.
        [Fact]
        public void ANewPlayerReachesTheRestaurantAndTheNextStartLogsStraightIn()
        {
            using (Game game = new Game())
            {
                game.ToMain();
                Assert.Equal(10, game.user.maxX);
                Assert.Contains(game.user.coin.ToString(), game.host.Show());
                Assert.NotNull(game.Top<MapController>());
                Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<FridgeDecoration>());
                game.NoExceptions();

                string id = game.user.id.ToString();
                game.Restart();
                game.ToMain();
                Assert.Equal(id, game.user.id.ToString());
                game.NoExceptions();
            }
        }
    }
}
