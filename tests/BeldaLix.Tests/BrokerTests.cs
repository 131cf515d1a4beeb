using System.Threading;
using BeldaLix;
using Xunit;

namespace BeldaLix.Tests
{
    public class BrokerTests
    {
        [Fact]
        public void Smoke()
        {
            Assert.Equal("", new DotLangRunner().Exec("{broken"));
        }
    }
}
