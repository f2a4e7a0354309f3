using LocalizationDemo;
using Xunit;

namespace WelteRix.Tests
{
    public class TranslateExtensionTests
    {
        [Fact]
        public void KeysAreTranslatedAndUnknownKeysShownAsTheyAre()
        {
            var translate = new TranslateExtension();
            Assert.Equal("Restore purchases", translate.transltR("RestorePurchases"));
            Assert.Equal("NoSuchKey", translate.transltR("NoSuchKey"));
            Assert.Equal("Remember me", new TranslateExtension { Text = "Rememberme" }.ProvideValue(null));
        }
    }
}
