/*
 * Checks two DevExpress WPF theming value types that need no WPF runtime: Hsb colours built with
 * FromHsb, and ThemeManagerKey equality.
 */
using DevExpress.Wpf.Utils.Themes;
using Xunit;
using Hsb = DevExpress.Wpf.Core.ColorSystems.Hsb;

namespace Pelvirio.Tests.DevExpressWpf
{
    // The theming code is WPF and cannot run under Mono; these rules of 005 use no WPF type.
    public class ThemingRuleTests
    {
        [Fact]
        public void HsbColoursClampTheirChannelsAndTakeAFullTurnAsHueZero()
        {
            // Arguments go alpha, hue, saturation, brightness, and each is clamped: alpha 300
            // becomes 255, hue -20 becomes 0, saturation 150 becomes 100, and brightness 50 stays
            // as it is.
            var clamped = Hsb.Color.FromHsb(300, -20, 150, 50);
            Assert.Equal(new[] { 255, 0, 100, 50 }, new[] { clamped.A, clamped.H, clamped.S, clamped.B });

            // A hue of 360 is a full turn and equals hue 0 under both == and Equals, while a
            // single point of saturation makes two colours unequal.
            Assert.True(Hsb.Color.FromHsb(255, 360, 40, 60) == Hsb.Color.FromHsb(255, 0, 40, 60));
            Assert.True(Hsb.Color.FromHsb(255, 360, 40, 60).Equals(Hsb.Color.FromHsb(255, 0, 40, 60)));
            Assert.False(Hsb.Color.FromHsb(255, 0, 40, 60) == Hsb.Color.FromHsb(255, 0, 41, 60));
        }

        [Fact]
        public void ThemeKeysMatchByTypeAndNameAndWithoutATypeOnlyThemselves()
        {
            Assert.Equal(new ThemeManagerKey("Azure", typeof(ThemeManager)), new ThemeManagerKey("Azure", typeof(ThemeManager)));
            Assert.NotEqual(new ThemeManagerKey("Azure", typeof(ThemeManager)), new ThemeManagerKey("Office2007Blue", typeof(ThemeManager)));

            // With a null type, a key equals only its own instance; a second key with the same
            // name and no type is not equal to it.
            var untyped = new ThemeManagerKey("Azure", null);
            Assert.Equal(untyped, untyped);
            Assert.NotEqual(new ThemeManagerKey("Azure", null), untyped);
        }
    }
}
