/*
 * Checks stored resource texts, that an unknown key comes back as the key itself, and that a URL
 * key left out reads as null while the home tab constant keeps a value.
 */
using ECResources;
using Xunit;

namespace Tests
{
    public class ECResourcesTests
    {
        [Fact]
        public void Strings_GiveTheirTexts_AndTheLeftOutUrlKeysFallBackToDefaults()
        {
            Assert.Equal("E-Start UpdateChecker", Strings.AppName);
            Assert.Equal("更新の確認中にエラーが発生しました", ResourceManager.GetString("Error_UpdateCheckFailed"));
            Assert.Equal("NoSuchKey", ResourceManager.GetString("NoSuchKey"));
            Assert.Null(Strings.ControlFileUrl);
            Assert.Equal("http://download.example/juc/main/home.html", E_START_CENTER.Constants.TAB_URL_HOME);
        }
    }
}
