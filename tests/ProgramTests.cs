using Xunit;

namespace Valmebex.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void TdpexcPrintsItsNoticeAndExitsZero()
        {
            var (rc, output) = Product.Start(Product.NewHome(), "tdpexc", "/anything");
            Assert.Equal(0, rc);
            Assert.Contains("The MFC GUI has been deprecated. Use the MMC GUI instead.", output);
        }
    }
}
