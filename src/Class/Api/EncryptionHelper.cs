using System;
using System.Security.Cryptography;
using System.Text;

namespace SistemaComedor.Class.Api
{
    /// <summary>
    /// Encrypts the stored database connection with AES; the text is Base64 of a random IV
    /// followed by the cipher text, so the same input gives a different text each time.
    /// </summary>
    public static class EncryptionHelper
    {
        private static readonly byte[] Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("SistemaComedor.ConexionBaseDatos"));

        public static string Encrypt(string plainText)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(plainText);
                byte[] data;
                using (var encryptor = aes.CreateEncryptor())
                    data = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                var result = new byte[aes.IV.Length + data.Length];
                aes.IV.CopyTo(result, 0);
                data.CopyTo(result, aes.IV.Length);
                return Convert.ToBase64String(result);
            }
        }

        public static string Decrypt(string cipherText)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length));
            }
        }
    }
}
