/*
 * Hashes a password with a generated salt, then checks that verifying against that hash and salt
 * accepts the exact password and rejects one that differs only in letter case.
 */
using Pelvirio.ApplicationFramework.Common.General;
using Xunit;

namespace Pelvirio.Tests.Common
{
    public class PasswordFunctionsTests
    {
        [Fact]
        public void HashedPasswordVerifiesAndAWrongOneIsRefused()
        {
            var stored = PasswordFunctions.GenerateSaltedPasswordHash("Correct horse 42");

            Assert.True(PasswordFunctions.VerifyPassword("Correct horse 42", stored.Hash, stored.Salt));
            Assert.False(PasswordFunctions.VerifyPassword("correct horse 42", stored.Hash, stored.Salt));
        }
    }
}
