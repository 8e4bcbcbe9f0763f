using System.Linq;
using Xunit;

namespace Pelvirio.Tests.LorviNix
{
    public class LorviNixTests
    {
        [Fact]
        public void StartLoadsTheBookingTheConfigurationAndTheDefaultTemplate()
        {
            using (var app = new LorviNixSession())
            {
                var model = app.Model;
                Assert.Equal("QWERTY", model.SessionInfo.GenPNRInfo.RecordLocator);
                Assert.Equal(new[] { "Itinerary", "Contoso Travel" }, model.TemplateDefinitions.Select(t => t.DisplayName));
                Assert.Equal("Itinerary", app.ViewModel.SelectedTemplateDefinition.DisplayName);
                Assert.Equal("Passports", app.ViewModel.SelectedRemarkOption.DisplayName);
                Assert.Equal(new[] { "john.smith//example.com" }, model.Emails.Select(e => e.Email));
            }
        }
    }
}
