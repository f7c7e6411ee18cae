using System;
using System.Security.Cryptography;
using System.Text;

namespace Galteren.PelneLio
{
    /// <summary>
    /// AES-256-CBC with PKCS7 padding. The key is the SHA-256 of the key string, so any string
    /// serves. Each output starts with its own random 16-byte IV, so a 32-byte header encrypts to
    /// exactly 64 bytes. No state is kept between calls, so one instance may be shared.
    /// </summary>
    internal class AES
    {
        private const int IvLength = 16;
        private readonly byte[] key;

        public AES(string key)
        {
            using (SHA256 sha = SHA256.Create())
            {
                this.key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
        }

        private Aes Create()
        {
            Aes aes = Aes.Create();
            aes.Key = key;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            return aes;
        }

        public byte[] EncryptBB(byte[] plain)
        {
            using (Aes aes = Create())
            {
                aes.GenerateIV();
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    byte[] result = new byte[IvLength + cipher.Length];
                    Buffer.BlockCopy(aes.IV, 0, result, 0, IvLength);
                    Buffer.BlockCopy(cipher, 0, result, IvLength, cipher.Length);
                    return result;
                }
            }
        }

        public byte[] DecryptToBytes(byte[] data)
        {
            using (Aes aes = Create())
            {
                byte[] iv = new byte[IvLength];
                Buffer.BlockCopy(data, 0, iv, 0, IvLength);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(data, IvLength, data.Length - IvLength);
                }
            }
        }

        public byte[] EncryptBS(string text) => EncryptBB(Encoding.UTF8.GetBytes(text));

        public string DecryptS(byte[] data) => Encoding.UTF8.GetString(DecryptToBytes(data));

        public string Encrypt(string text) => Convert.ToBase64String(EncryptBS(text));

        public string Decrypt(string text) => DecryptS(Convert.FromBase64String(text));
    }
}
