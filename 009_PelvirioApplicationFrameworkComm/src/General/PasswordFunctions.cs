/*
 * Creates and checks PBKDF2 password hashes with 10000 iterations. The random salt and the derived
 * hash are both stored as Base64 strings, and verification rederives the hash from the stored
 * salt.
 */
using System;
using System.Security.Cryptography;

namespace Pelvirio.ApplicationFramework.Common.General
{
    public class HashSalt
    {
        public string Hash { get; set; }
        public string Salt { get; set; }
    }

    public class PasswordFunctions
    {
        public static HashSalt GenerateSaltedPasswordHash(string password)
        {
            // The salt is 128 random non-zero bytes.
            var saltBytes = new byte[128];
            var provider = new RNGCryptoServiceProvider();

            provider.GetNonZeroBytes(saltBytes);

            var salt = Convert.ToBase64String(saltBytes);

            var rfc2898DeriveBytes = new Rfc2898DeriveBytes(password, saltBytes, 10000);

            // VerifyPassword must request the same 256 bytes with the same iteration count, or no
            // stored hash will match.
            var hashPassword = Convert.ToBase64String(rfc2898DeriveBytes.GetBytes(256));

            return new HashSalt { Hash = hashPassword, Salt = salt };
        }

        public static bool VerifyPassword(string enteredPassword, string storedHash, string storedSalt)
        {
            var saltBytes = Convert.FromBase64String(storedSalt);
            var rfc2898DeriveBytes = new Rfc2898DeriveBytes(enteredPassword, saltBytes, 10000);
            return Convert.ToBase64String(rfc2898DeriveBytes.GetBytes(256)) == storedHash;
        }
    }
}
