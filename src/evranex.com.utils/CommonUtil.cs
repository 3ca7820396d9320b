/*
 * Static helpers shared across the app. Session strings and whitelist state live in static fields.
 * Besides URL validation, date formatting and directory creation, there are sign-in crypto
 * helpers. The IV generator turns cryptographic random bytes into alphanumeric text,
 * GenerateHashSha256 cuts a hex digest short, and EncryptString runs AES with a key and IV given
 * as UTF-8 text. All state here is static, so it is shared by the whole process.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using evranex.com.magic.vo;

namespace evranex.com.utils
{
    public static class CommonUtil
    {
        #region Session data

        /// <summary>
        /// These start empty rather than null, so reads before any assignment can concatenate or
        /// compare without a null check.
        /// </summary>
        public static string _strProducts = string.Empty;
        public static string _strUserDetails = string.Empty;
        public static string _strNotificationsResponse = string.Empty;
        public static WhiteListURLVO WhiteListURLVO { get; set; }
        public static bool WhiteListURLChanged { get; set; }

        #endregion

        #region Helpers

        public static bool IsValidUrl(string strURL)
        {
            Uri objUri;
            return Uri.TryCreate(strURL, UriKind.Absolute, out objUri) && (objUri.Scheme == Uri.UriSchemeHttp || objUri.Scheme == Uri.UriSchemeHttps);
        }

        public static string ConcatenateString(string strFirst, string strSecond)
        {
            // A null part acts as empty: (null, "b") gives "b".
            return strFirst + strSecond;
        }

        public static string GetCurrentDateTime()
        {
            // UTC time, month first, on a 24-hour clock, with invariant culture so the format does
            // not change with locale.
            return DateTime.UtcNow.ToString("MM-dd-yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static bool createDirectory(string strPath)
        {
            try
            {
                // Also succeeds when the folder already exists; any failure, such as a bad path or
                // no permission, returns false instead of throwing.
                Directory.CreateDirectory(strPath);
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region Sign-in encryption

        /// <summary>
        /// Random alphanumeric initialisation vector of iLength characters.
        /// </summary>
        public static string GenerateReandomIV(int iLength)
        {
            // 62 characters: uppercase, lowercase and digits.
            const string strChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            byte[] arrBytes = new byte[iLength];
            using (RandomNumberGenerator objRandom = RandomNumberGenerator.Create())
            {
                objRandom.GetBytes(arrBytes);
            }
            // Each random byte picks a character by b % 62; byte 65 gives strChars[3], which is
            // 'D'.
            return new string(arrBytes.Select(b => strChars[b % strChars.Length]).ToArray());
        }

        /// <summary>
        /// The first iLength characters of the lowercase hex SHA-256 of strText.
        /// </summary>
        public static string GenerateHashSha256(string strText, int iLength)
        {
            using (SHA256 objSha = SHA256.Create())
            {
                byte[] arrHash = objSha.ComputeHash(Encoding.UTF8.GetBytes(strText));
                // The hex string has 64 characters, so an iLength above 64 throws
                // ArgumentOutOfRangeException; iLength 16 keeps the first 8 hash bytes.
                return string.Concat(arrHash.Select(b => b.ToString("x2"))).Substring(0, iLength);
            }
        }

        /// <summary>
        /// AES-CBC encryption of strText with the UTF-8 bytes of strKey and strIV, as Base64.
        /// </summary>
        public static string EncryptString(string strText, string strKey, string strIV)
        {
            // Key and IV are the UTF-8 bytes of the strings, so their byte lengths must be valid
            // AES sizes: a 32-character ASCII key gives AES-256, and the IV must be 16 bytes, else
            // CreateEncryptor throws. The default Aes mode is CBC with PKCS7 padding.
            using (Aes objAes = Aes.Create())
            using (ICryptoTransform objEncryptor = objAes.CreateEncryptor(Encoding.UTF8.GetBytes(strKey), Encoding.UTF8.GetBytes(strIV)))
            {
                byte[] arrText = Encoding.UTF8.GetBytes(strText);
                // Padding makes the output a multiple of 16 bytes: 5 bytes of text become 16,
                // which is 24 Base64 characters.
                return Convert.ToBase64String(objEncryptor.TransformFinalBlock(arrText, 0, arrText.Length));
            }
        }

        #endregion
    }
}
