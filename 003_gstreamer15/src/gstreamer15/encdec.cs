/*
 * Encrypts and decrypts strings with TripleDES in ECB mode. The key is the MD5 hash of a fixed
 * ASCII string, which gives 16 bytes and therefore two-key TripleDES. Text is handled as UTF-8,
 * and ciphertext is carried as Base64. Both methods derive the key the same way, so either one's
 * output only round-trips through the other. Any exception makes a method return an empty string.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace gstreamer15
{
    class encdec
    {
        public static string Decrypt(string myString)
        {
            try
            {
                string strkey = @"ENCRYPTION_KEY_PLACEHOLDER";
                TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
                MD5CryptoServiceProvider hashMD5 = new MD5CryptoServiceProvider();
                DES.Key = hashMD5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(strkey));
                DES.Mode = CipherMode.ECB;
                ICryptoTransform DESDecrypt = DES.CreateDecryptor();
                // Input that is not valid Base64, or whose padding fails to check, throws and
                // yields "".
                byte[] Buffer = Convert.FromBase64String(myString);
                return Encoding.UTF8.GetString(DESDecrypt.TransformFinalBlock(Buffer, 0, Buffer.Length));
            }
            catch (Exception ex)
            {
                return "";
            }
        }
        public static string Encrypt(string myString)
        {
            try
            {
                string strkey = @"ENCRYPTION_KEY_PLACEHOLDER";
                TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
                MD5CryptoServiceProvider hashMD5 = new MD5CryptoServiceProvider();
                DES.Key = hashMD5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(strkey));
                DES.Mode = CipherMode.ECB;
                ICryptoTransform DESEncrypt = DES.CreateEncryptor();

                // A null input throws here and yields "".
                byte[] buffer = Encoding.UTF8.GetBytes(myString);

                // Default PKCS7 padding rounds up to 8-byte blocks: 5 UTF-8 bytes encrypt to 8
                // bytes, which become 12 Base64 characters.
                return Convert.ToBase64String(DESEncrypt.TransformFinalBlock(buffer, 0, buffer.Length));
            }
            catch (Exception ex)
            {
                return "";
            }
        }
    }

  
}
