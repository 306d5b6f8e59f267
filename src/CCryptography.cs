using System;
using System.Security.Cryptography;
using System.Text;
using Wrench_Shared;

namespace Wrench_Utilities
{
    /// <summary>
    /// Decrypts the stored passwords: AES-256 (CBC, PKCS7) with the SHA-256 of CConfigurator.CryptographyKey as key,
    /// the stored text being Base64 of the 16-byte IV followed by the cipher text.
    /// </summary>
    public class CCryptography
    {
        private CBaton moBaton = null;

        public CCryptography(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }

        public string DecryptString(string sEncrypted)
        {
            byte[] baData = Convert.FromBase64String(sEncrypted);
            using (Aes oAes = Aes.Create())
            {
                oAes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(CConfigurator.CryptographyKey));
                return Encoding.UTF8.GetString(oAes.DecryptCbc(baData.AsSpan(16), baData.AsSpan(0, 16)));
            }
        }
    }
}
