/*
 * The translator under the zh-Hans culture: a known text comes from the embedded dictionary, an
 * unknown one stays as it is, and ReplaceAppName puts in the registered app name.
 */
using System.Globalization;
using System.Threading;
using Installer.Localizer;
using Xunit;

namespace Installer.Tests
{
    public class TranslatorTests
    {
        [Fact]
        public void TranslatesUnderChineseCulture()
        {
            TestEnvironment.Init();
            Thread thread = Thread.CurrentThread;
            CultureInfo culture = thread.CurrentCulture;
            CultureInfo uiCulture = thread.CurrentUICulture;
            try
            {
                thread.CurrentCulture = thread.CurrentUICulture = new CultureInfo("zh-Hans");

                Assert.Equal("警告！", "Warning!".Translate());
                Assert.Equal("no such text", "no such text".Translate());
                Assert.Equal("请关闭 testapp", "Please close <AppName>".Translate().ReplaceAppName());
            }
            finally
            {
                thread.CurrentCulture = culture;
                thread.CurrentUICulture = uiCulture;
            }

            Assert.Equal("Warning!", "Warning!".Translate());
        }
    }
}
