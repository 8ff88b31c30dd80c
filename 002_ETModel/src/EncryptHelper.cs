using System;
using System.Security.Cryptography;
using System.Text;

namespace ETModel
{
    /// <summary>
    /// AES (CBC, PKCS7) with the game's fixed 128-bit key and IV: AESEncrypt gives Base64 text,
    /// AESDecrypt takes it back to the original string. Text that is not such output throws
    /// (FormatException or CryptographicException).
    /// </summary>
    public static class EncryptHelper
    {
        private static readonly byte[] Key = Encoding.UTF8.GetBytes("ETModel.SaveKey!");
        private static readonly byte[] IV = Encoding.UTF8.GetBytes("ETModel.SaveIV!!");

        public static string AESEncrypt(string plainText)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                aes.IV = IV;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] plain = Encoding.UTF8.GetBytes(plainText ?? "");
                    byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    return Convert.ToBase64String(cipher);
                }
            }
        }

        public static string AESDecrypt(string cipherText)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                aes.IV = IV;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] cipher = Convert.FromBase64String(cipherText);
                    byte[] plain = decryptor.TransformFinalBlock(cipher, 0, cipher.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
    }
}
