// Stand-in for the EvraNex content server's sign-in (GetTokenURL): a plain stand-in that decrypts the userName and
// password GetToken sends, with the key the request carries, and answers the token of a user its records hold; a Campion
// sign-in names its user by the campionAccessToken the records give it.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace evranex.stubs.server
{
    public static class SignIn
    {
        #region Constants

        public const int REFUSED = 1001;

        #endregion

        #region Public methods

        /// <summary>
        /// {"object":{"code":200,"token","userName","firstName","userType"}} for the user whose name and password the body
        /// carries, or, for Campion, whose campionAccessToken is campionSO.accessToken; else code 1001.
        /// </summary>
        public static object Answer(Call objCall, JObject objUsers)
        {
            try
            {
                JToken objBody = objCall.Json["object"];
                string strIV = (string)objBody["key"];
                string strCampion = (string)objBody.SelectToken("campionSO.accessToken");
                string strUserName = strCampion == null ? Decrypt((string)objBody["userName"], strIV)
                    : objUsers.Properties().FirstOrDefault(p => (string)p.Value["campionAccessToken"] == strCampion)?.Name;
                JObject objUser = strUserName == null ? null : objUsers[strUserName] as JObject;
                if (objUser != null && (strCampion != null || (string)objUser["password"] == Decrypt((string)objBody["password"], strIV)))
                {
                    return Answers.Wrap(new { code = 200, token = objUser["token"], userName = strUserName, firstName = objUser["firstName"], userType = objUser["userType"] });
                }
            }
            catch (Exception) { }
            return Answers.Wrap(new { code = REFUSED, message = "Invalid user name or password" });
        }

        /// <summary>The first 32 characters of the lowercase hex SHA-256 of strText's UTF-8 bytes.</summary>
        public static string Hash(string strText)
        {
            using (SHA256 objSha = SHA256.Create())
            {
                return string.Concat(objSha.ComputeHash(Encoding.UTF8.GetBytes(strText)).Select(b => b.ToString("x2"))).Substring(0, 32);
            }
        }

        /// <summary>AES-CBC (PKCS7) decryption of Base64 strCipher: key = UTF-8 of Hash(strIV), IV = UTF-8 of strIV.</summary>
        public static string Decrypt(string strCipher, string strIV)
        {
            using (Aes objAes = Aes.Create())
            using (ICryptoTransform objDecryptor = objAes.CreateDecryptor(Encoding.UTF8.GetBytes(Hash(strIV)), Encoding.UTF8.GetBytes(strIV)))
            {
                byte[] bCipher = Convert.FromBase64String(strCipher);
                return Encoding.UTF8.GetString(objDecryptor.TransformFinalBlock(bCipher, 0, bCipher.Length));
            }
        }

        #endregion
    }
}
