/*
 * Turns strings into Base64 ciphertext and back, using Triple DES in ECB mode keyed by the MD5
 * hash of a fixed key string. Encrypt reads UTF-8 bytes and Decrypt writes UTF-8 text. Each call
 * builds the same cipher setup anew, and any exception yields an empty string, so callers cannot
 * tell a failure from an empty result.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using TcpTransferLib;

namespace webapi2.api
{
    class encdec
    {
        public static string Decrypt(string myString)
        {
            try
            {
                string myKey = @"ENCRYPTION_KEY_PLACEHOLDER";
                TripleDESCryptoServiceProvider desCrypto = new TripleDESCryptoServiceProvider();
                MD5CryptoServiceProvider hashMD5Provider = new MD5CryptoServiceProvider();
                // MD5 gives 16 bytes, a valid two-key Triple DES key; Encrypt must derive the
                // identical key for round trips.
                desCrypto.Key = hashMD5Provider.ComputeHash(Encoding.ASCII.GetBytes(myKey));
                desCrypto.Mode = CipherMode.ECB;
                ICryptoTransform ictDecrypt = desCrypto.CreateDecryptor();
                // Input must be valid Base64 of whole 8-byte blocks, or the catch returns empty.
                byte[] bytesBuff = Convert.FromBase64String(myString);
                return Encoding.UTF8.GetString(ictDecrypt.TransformFinalBlock(bytesBuff, 0, bytesBuff.Length));
            }
            catch (System.Exception)
            {
                return "";
            }
        }

        public static string Encrypt(string myString)
        {
            try
            {

                string myKey = @"ENCRYPTION_KEY_PLACEHOLDER";
                TripleDESCryptoServiceProvider desCrypto = new TripleDESCryptoServiceProvider();
                MD5CryptoServiceProvider hashMD5Provider = new MD5CryptoServiceProvider();
                desCrypto.Key = hashMD5Provider.ComputeHash(Encoding.ASCII.GetBytes(myKey));
                desCrypto.Mode = CipherMode.ECB;
                ICryptoTransform ictEncrpyto = desCrypto.CreateEncryptor();
                byte[] bytesBuff = Encoding.UTF8.GetBytes(myString);
                // Default padding rounds up to 8-byte blocks: 5 bytes become 8, giving 12 Base64
                // characters.
                return Convert.ToBase64String(ictEncrpyto.TransformFinalBlock(bytesBuff, 0, bytesBuff.Length));
            }
            catch (System.Exception)
            {
                return "";
            }


        }
    }
}
