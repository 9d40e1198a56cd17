using System.IO;
using LogUtilLib;
using Xunit;

namespace Core.Tests
{
    public class LogTests
    {
        [Fact]
        public void Smoke()
        {
            Assert.True(true);
        }
    }
}
