/*
 * Encrypt builds a self-describing message from fresh random salts and a fresh IV, derives
 * separate AES and HMAC keys from the password, and appends an HMAC of everything before it.
 * Decrypt reads the parts back from the same offsets, checks the HMAC first and only then
 * decrypts. Both methods rely on the offsets set by the length constants, so changing any length
 * changes the format and makes texts encrypted earlier unreadable.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Eldavel.Mobile.Shared.Encryption
{
    /// <summary>
    /// Password-based encryption of short texts: schema V3, AES-256 CBC, keys from PBKDF2
    /// (SHA1, 10000 rounds) with their own salts, and an HMAC-SHA256 over the whole message.
    /// Layout: schema, options, encryption salt (8), HMAC salt (8), IV (16), cipher text, HMAC
    /// (32); the result is base64.
    /// </summary>
    public class Encryptor
    {
        private const int SALTLENGTH = 8;
        private const int IVLENGTH = 16;
        private const int KEYLENGTH = 32;
        private const int HMACLENGTH = 32;
        private const int ITERATIONS = 10000;
        /// <summary>
        /// 34 bytes: the schema and options bytes, two salts and the IV. The cipher text starts at
        /// this offset.
        /// </summary>
        private const int HEADERLENGTH = 2 + SALTLENGTH + SALTLENGTH + IVLENGTH;

        public string Encrypt(string plainText, string password)
        {
            // New salts and a new IV are drawn on each call, so the same text and password give a
            // different result every time.
            var encryptionSalt = RandomBytes(SALTLENGTH);
            var hmacSalt = RandomBytes(SALTLENGTH);
            var iv = RandomBytes(IVLENGTH);

            using (var message = new MemoryStream())
            {
                message.WriteByte((byte)Schema.V3);
                message.WriteByte((byte)Options.V1);
                message.Write(encryptionSalt, 0, SALTLENGTH);
                message.Write(hmacSalt, 0, SALTLENGTH);
                message.Write(iv, 0, IVLENGTH);

                using (var aes = CreateAes(Key(password, encryptionSalt), iv))
                using (var encryptor = aes.CreateEncryptor())
                {
                    var plain = Encoding.UTF8.GetBytes(plainText);
                    // PKCS7 pads to whole 16-byte blocks. A 3-byte text gives 16 cipher bytes,
                    // making the whole message 34 + 16 + 32 = 82 bytes, or 112 base64 characters.
                    var cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    message.Write(cipher, 0, cipher.Length);
                }

                // The HMAC covers the header as well as the cipher text, so a change to any salt,
                // IV or cipher byte fails the check in Decrypt.
                var body = message.ToArray();
                var hmac = Hmac(Key(password, hmacSalt), body, body.Length);
                message.Write(hmac, 0, HMACLENGTH);
                return Convert.ToBase64String(message.ToArray());
            }
        }

        /// <summary>
        /// Throws CryptographicException when the text was not made with this password.
        /// </summary>
        public string Decrypt(string encryptedText, string password)
        {
            var message = Convert.FromBase64String(encryptedText);
            // The shortest message accepted is the header plus the HMAC, 34 + 32 = 66 bytes.
            if (message.Length < HEADERLENGTH + HMACLENGTH || message[0] != (byte)Schema.V3)
            {
                throw new CryptographicException("Unknown encrypted text");
            }

            var encryptionSalt = message.Skip(2).Take(SALTLENGTH).ToArray();
            var hmacSalt = message.Skip(2 + SALTLENGTH).Take(SALTLENGTH).ToArray();
            var iv = message.Skip(2 + 2 * SALTLENGTH).Take(IVLENGTH).ToArray();
            // Everything except the trailing 32 HMAC bytes.
            var bodyLength = message.Length - HMACLENGTH;

            // The HMAC is checked before decrypting, so a wrong password is reported by this check
            // rather than by a padding error.
            var hmac = Hmac(Key(password, hmacSalt), message, bodyLength);
            if (!hmac.SequenceEqual(message.Skip(bodyLength)))
            {
                throw new CryptographicException("The password does not match");
            }

            using (var aes = CreateAes(Key(password, encryptionSalt), iv))
            using (var decryptor = aes.CreateDecryptor())
            {
                // Decrypts from offset 34 up to the start of the HMAC.
                var plain = decryptor.TransformFinalBlock(message, HEADERLENGTH, bodyLength - HEADERLENGTH);
                return Encoding.UTF8.GetString(plain);
            }
        }

        private static Aes CreateAes(byte[] key, byte[] iv)
        {
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = key;
            aes.IV = iv;
            return aes;
        }

        private static byte[] Key(string password, byte[] salt)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(password), salt, ITERATIONS))
            {
                // 32 bytes, the size used for both the AES-256 key and the HMAC key.
                return pbkdf2.GetBytes(KEYLENGTH);
            }
        }

        private static byte[] Hmac(byte[] key, byte[] data, int length)
        {
            using (var hmac = new HMACSHA256(key))
            {
                return hmac.ComputeHash(data, 0, length);
            }
        }

        private static byte[] RandomBytes(int length)
        {
            var bytes = new byte[length];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            return bytes;
        }
    }
}
