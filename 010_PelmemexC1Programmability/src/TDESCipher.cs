/*
 * Encrypts and decrypts text with Triple DES in ECB mode and PKCS7 padding, carrying ciphertext as
 * base64. Both directions derive the key from the static Key string on every call, so text only
 * decrypts while Key holds the value it was encrypted under. Blank input returns an empty string
 * in both directions.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Pelmemex.C1.Programmability
{
	internal class TDESCipher
	{
        /// <summary>
        /// Shared by every caller in the process; C1Licensing's constructor overwrites it.
        /// </summary>
        public static string Key = @"YOUR_KEY_HERE";

        public static byte[] GetKey()
        {
            using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
            {
                // MD5 of the UTF-8 key text gives 16 bytes, the two-key length TripleDES accepts.
                byte[] key = md5.ComputeHash(Encoding.UTF8.GetBytes(Key));
                md5.Clear();
                //Result always array of 16 bytes
                return key;
            }
        }

        public static string Encrypt(string data)
        {
            if (string.IsNullOrWhiteSpace(data))
                return string.Empty;

            using (TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider())
            {
                des.Mode = CipherMode.ECB;
                des.Key = GetKey();
                des.Padding = PaddingMode.PKCS7;

                ICryptoTransform desEncrypt = des.CreateEncryptor();

                byte[] unencryptedBytes = Encoding.UTF8.GetBytes(data);
                byte[] encryptedBytes = desEncrypt.TransformFinalBlock(unencryptedBytes, 0, unencryptedBytes.Length);

                des.Clear();

                return System.Convert.ToBase64String(encryptedBytes);
            }

        }

        public static string Decrypt(string data)
        {
            if (string.IsNullOrWhiteSpace(data))
                return string.Empty;
            using (TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider())
            {
                des.Mode = CipherMode.ECB;
                des.Key = GetKey();
                des.Padding = PaddingMode.PKCS7;

                ICryptoTransform desDecrypt = des.CreateDecryptor();

                // Text that is not valid base64 makes FromBase64String throw a FormatException.
                byte[] encryptedBytes = System.Convert.FromBase64String(data);

                byte[] unencryptedBytes = desDecrypt.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);

                des.Clear();

                return Encoding.UTF8.GetString(unencryptedBytes);
            }
        }
    }
}
