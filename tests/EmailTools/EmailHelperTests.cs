/*
 * Builds one plain-text itinerary email and sends it two ways: over basic SMTP to a local SmtpSink
 * that records each message's recipients and data, and through the Exchange OAuth path with app
 * authentication, which is expected to fail at sign-in. The tests read the success flag, log
 * messages and error messages from the returned response.
 */
using System.Linq;
using Moq;
using Pelvirio.ApplicationFramework.Models.General.EmailSending;
using Pelvirio.ApplicationFramework.Shared.EmailTools;
using Pelvirio.Tests.Support;
using Xunit;

namespace Pelvirio.Tests.EmailTools
{
    public class EmailHelperTests
    {
        private static EmailCreation Itinerary(ISMTPDefinition smtp)
        {
            var email = new EmailCreation
            {
                FromEmailAddress = "desk@agency.example",
                FromEmailAddressName = "Travel Desk",
                SubjectLine = "Your itinerary ABC123",
                IsBodyHtml = false,
                EmailBody = "BA 117 London to New York on 5 March",
                SMTPSettings = smtp
            };
            // ToEmailAddresses and BCCEmailAddresses are lists that EmailCreation already
            // provides, so addresses are added to them rather than assigned.
            email.ToEmailAddresses.Add("traveller@example.com");
            email.BCCEmailAddresses.Add("audit@agency.example");
            return email;
        }

        [Fact]
        public void MailSentWithBasicSmtpReachesToAndBccWithSubjectAndBody()
        {
            using (var sink = new SmtpSink())
            {
                // Mock.Of builds an ISMTPDefinition whose properties return these values, which
                // points the sender at the sink's port on loopback.
                var smtp = Mock.Of<ISMTPDefinition>(s => s.SMTPHost == "127.0.0.1" && s.SMTPPort == sink.Port && s.SMTPUsername == "agent" && s.SMTPPassword == "secret");

                // .Result blocks on the send task, so the sink holds the message before the
                // assertions run.
                var response = EmailHelper.SendEmail(Itinerary(smtp)).Result;

                Assert.True(response.SendSuccessful, response.ErrorMessages);
                var mail = sink.Messages.Single();
                Assert.Equal(new[] { "traveller@example.com", "audit@agency.example" }, mail.Recipients);
                Assert.Contains("Subject: Your itinerary ABC123", mail.Data);
                Assert.Contains("BA 117 London to New York on 5 March", mail.Data);
                // The BCC address is among the envelope recipients but is absent from the message
                // data, so the other recipients cannot see it.
                Assert.DoesNotContain("audit@agency.example", mail.Data);
            }
        }

        [Fact]
        public void AppAuthenticationChosenByTheProgramTakesTheConfidentialClientBranch()
        {
            var email = Itinerary(Mock.Of<ISMTPDefinition>(s => s.CustomerTenantID == "agency-tenant"));
            // The OAuth type picks the flow: app authentication for the target address takes the
            // confidential client branch, and the log messages show which branch ran.
            email.OAuthAuthenticationType = EmailCreation.OAuthType.AuthenticateUsingAppForTargetEmailAddress;

            // No app certificate is installed here, so the sign-in fails before any network call.
            var response = EmailHelper.SendEmailViaSMTPOAuthToExchange(email).Result;

            Assert.False(response.SendSuccessful);
            Assert.Contains("Email Helper - To be sent using Confidential Client Flow", response.LogMessages);
            Assert.DoesNotContain("Email Helper - To be sent using Public Client Flow", response.LogMessages);
            Assert.Contains("Unable to continue without OAuth Token", response.ErrorMessages);
        }
    }
}
