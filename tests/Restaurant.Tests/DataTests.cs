using SimpleJSON;
using Xunit;

namespace Restaurant.Tests
{
    public class DataTests
    {
        // A friend request row: the sender's id decides which way the request goes.
        [Fact]
        public void FriendDataReadsARequestFromTheServerKeys()
        {
            FriendData data = new FriendData(JSON.Parse("{\"gui\":5,\"n\":\"Ann\",\"l\":3,\"s\":\"request\",\"fui\":5,\"tui\":1}"));
            Assert.Equal(5, data.id);
            Assert.Equal("Ann", data.name);
            Assert.Equal(FriendData.FriendStatus.kRequestTo, data.status);
            Assert.Equal(string.Empty, data.fbId);
        }
    }
}
