/*
 * Static helpers that RSA-encrypt UTF-8 text under a public key given as an XML string and return
 * base64, and reverse this with an XML private key. Blank data returns an empty string; Encrypt
 * also returns empty for a blank key.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Pelmemex.C1.Programmability
{
    public class RSACipher
    {
        public static string Encrypt(string data, string publicKey)
        {
            if(string.IsNullOrWhiteSpace(data))
                return string.Empty;
            if(string.IsNullOrWhiteSpace(publicKey))
                return string.Empty;
            RSACryptoServiceProvider RSA = new RSACryptoServiceProvider
               (new CspParameters { ProviderType = 1 });
            RSA.FromXmlString(publicKey);
            {
                byte[] dataToEncrypt = Encoding.UTF8.GetBytes(data);
                // false selects PKCS#1 v1.5 padding, so the UTF-8 bytes must be at least 11 bytes
                // shorter than the modulus or Encrypt throws.
                byte[] encryptedData = RSA.Encrypt(dataToEncrypt, false);
                return Convert.ToBase64String(encryptedData);
            }
        }

        public static string Decrypt(string data, string privateKey)
        {
            if(string.IsNullOrWhiteSpace(data))
                return string.Empty;
            RSACryptoServiceProvider RSA = new RSACryptoServiceProvider
                                    (new CspParameters { ProviderType = 1 });
            RSA.FromXmlString(privateKey);
            {
                byte[] dataToDecrypt = Convert.FromBase64String(data);
                byte[] decryptedData = RSA.Decrypt(dataToDecrypt, false);
                return Encoding.UTF8.GetString(decryptedData);
            }
        }
    }
}
