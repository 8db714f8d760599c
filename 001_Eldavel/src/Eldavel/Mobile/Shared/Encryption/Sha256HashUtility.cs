using System.Security.Cryptography;
using System.Text;

namespace Eldavel.Mobile.Shared.Encryption
{
    public static class Sha256HashUtility
    {
        /// <summary>
        /// The SHA-256 of the UTF-8 text as lower-case hex, used as an encryption key.
        /// </summary>
        public static string GetKeyUsingString(string text)
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
                var key = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                {
                    key.Append(b.ToString("x2"));
                }
                return key.ToString();
            }
        }
    }
}
