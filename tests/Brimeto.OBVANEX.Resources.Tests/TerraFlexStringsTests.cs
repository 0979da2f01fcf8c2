/*
 * Checks that the resource class returns fixed English strings through its properties, and that
 * the map-cache status format method puts each of its three arguments into the text.
 */
using Brimeto.OBVANEX.Resources;
using Xunit;

namespace Brimeto.OBVANEX.Resources.Tests
{
    public class TerraFlexStringsTests
    {
        [Fact]
        public void PropertiesAndFormatMethodsReadTheEmbeddedStrings()
        {
            Assert.Equal("Cancel", TerraFlexStrings.Cancel);
            Assert.Equal("Authorizing...", TerraFlexStrings.AuthorizingEllipsis);
            string text = TerraFlexStrings.MapCacheDownloadingStatusFormat(1, 2, "3 MB");
            Assert.Contains("1", text);
            Assert.Contains("2", text);
            Assert.Contains("3 MB", text);
        }
    }
}
