using System;
using System.Security.Cryptography;
using System.Text;

namespace csecure.com.security
{
    /// <summary>
    /// Encrypts the fields the local database keeps, with AES under a key derived from the master key.
    /// </summary>
    public class SecurityManager
    {
        private readonly byte[] _arrKey;

        public SecurityManager(string strMasterKey)
        {
            using (SHA256 objSha = SHA256.Create())
            {
                _arrKey = objSha.ComputeHash(Encoding.UTF8.GetBytes(strMasterKey));
            }
        }

        /// <summary>
        /// Base64 of a random IV followed by the AES-CBC cipher text of strData.
        /// </summary>
        public string EncryptString(string strData)
        {
            using (Aes objAes = Aes.Create())
            {
                objAes.Key = _arrKey;
                objAes.GenerateIV();
                byte[] arrData = Encoding.UTF8.GetBytes(strData);
                byte[] arrCipher;
                using (ICryptoTransform objEncryptor = objAes.CreateEncryptor())
                {
                    arrCipher = objEncryptor.TransformFinalBlock(arrData, 0, arrData.Length);
                }
                byte[] arrResult = new byte[objAes.IV.Length + arrCipher.Length];
                objAes.IV.CopyTo(arrResult, 0);
                arrCipher.CopyTo(arrResult, objAes.IV.Length);
                return Convert.ToBase64String(arrResult);
            }
        }

        /// <summary>
        /// Gives back what EncryptString made; a value that is empty or was stored unencrypted is returned as it is.
        /// </summary>
        public string DecryptString(string strData)
        {
            if (string.IsNullOrEmpty(strData))
            {
                return strData;
            }
            try
            {
                byte[] arrData = Convert.FromBase64String(strData);
                using (Aes objAes = Aes.Create())
                {
                    objAes.Key = _arrKey;
                    byte[] arrIV = new byte[16];
                    Array.Copy(arrData, arrIV, 16);
                    objAes.IV = arrIV;
                    using (ICryptoTransform objDecryptor = objAes.CreateDecryptor())
                    {
                        return Encoding.UTF8.GetString(objDecryptor.TransformFinalBlock(arrData, 16, arrData.Length - 16));
                    }
                }
            }
            catch (Exception)
            {
                return strData;
            }
        }
    }
}
