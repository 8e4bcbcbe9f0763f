/*
 * Sends one mail through EmailHelper to a local SMTP sink, then checks the envelope recipients,
 * the subject and the body.
 */
using System.Linq;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Pelvirio.Tests.Support;
using Xunit;

namespace Pelvirio.Tests.Shared
{
    public class EmailHelperTests
    {
        [Fact]
        public void MailReachesEveryRecipientWithItsSubjectAndBody()
        {
            using (var sink = new SmtpSink())
            {
                // The To list is split at its semicolon, and the address passed after it is also
                // sent to, which gives three recipients in this order.
                EmailHelper.Init("127.0.0.1", sink.Port, false, "agent", "secret", "desk@agency.example",
                    "ops@agency.example;lead@agency.example", "audit@agency.example", null, "Ticket Inspector report", null, false);

                EmailHelper.SendEmail("3 passengers have no ticket");

                var mail = sink.Messages.Single();
                Assert.Equal(new[] { "ops@agency.example", "lead@agency.example", "audit@agency.example" }, mail.Recipients);
                Assert.Contains("Subject: Ticket Inspector report", mail.Data);
                Assert.Contains("3 passengers have no ticket", mail.Data);
            }
        }
    }
}
