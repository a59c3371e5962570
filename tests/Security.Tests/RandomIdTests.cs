using Xunit;

namespace Security.Tests
{
    public class RandomIdTests
    {
        [Fact]
        public void SameKeyGivesSameId()
        {
            var ids = new RandomId();
            var id = ids["a", 3];

            Assert.Equal(id, ids["a"]);
            Assert.NotEqual(id, ids["b"]);
            Assert.Matches("^[a-z][a-z0-9]{4}$", id);
        }
    }
}
