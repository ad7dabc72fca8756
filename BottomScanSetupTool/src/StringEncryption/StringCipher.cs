/*
 * Encrypts strings and byte arrays with AES under one key and IV set up once by the static
 * constructor, returning Base64 for strings. EncryptBytes reorders the plaintext bytes before the
 * cipher, and DecryptBytes applies the same reordering after it, with Transform streaming the
 * bytes through the shared encryptor or decryptor.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace StringEncryption
{
    internal class StringCipher
    {
        public static string EncryptString(string text)
        {
            return Convert.ToBase64String(EncryptBytes(Encoding.UTF8.GetBytes(text)));
        }

        public static byte[] EncryptBytes(byte[] data)
        {
            return Transform(ShuffleBytes(data, 256), encryptor);
        }

        public static string DecryptString(string text)
        {
            return Encoding.UTF8.GetString(DecryptBytes(Convert.FromBase64String(text)));
        }

        public static byte[] DecryptBytes(byte[] data)
        {
            return ShuffleBytes(Transform(data, decryptor), 256);
        }

        protected static byte[] Transform(byte[] data, ICryptoTransform transform)
        {
            MemoryStream memoryStream = new MemoryStream();
            // Disposing the CryptoStream writes the final padded block, so ToArray must come after
            // the finally; MemoryStream.ToArray still works once the stream is closed.
            CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
            try
            {
                cryptoStream.Write(data, 0, data.Length);
            }
            finally
            {
                if (cryptoStream != null)
                {
                    cryptoStream.Dispose();
                }
            }
            return memoryStream.ToArray();
        }

        public StringCipher()
        {
        }

        /// <summary>
        /// The log format: AES-256-CBC with PKCS7 padding, under this fixed key and IV.
        /// </summary>
        static StringCipher()
        {
            key = Encoding.UTF8.GetBytes("BottomScanSetupTool-ErrorLog-Key");
            // The IV must be 16 bytes, the AES block size.
            initVector = Encoding.UTF8.GetBytes("BSSetupTool-IV16");
            Aes aes = Aes.Create();
            encryptor = aes.CreateEncryptor(key, initVector);
            decryptor = aes.CreateDecryptor(key, initVector);
        }

        public static int FormatCode()
        {
            return 513;
        }

        private static byte[] ShuffleBytes(byte[] data, int blockSize)
        {
            // Puts bytes 256–511 first, then bytes 0–255, then the rest from 512 on: 600 bytes
            // come out as 256–511, 0–255, 512–599, while input of 256 bytes or fewer comes back
            // unchanged.
            return data.Skip(blockSize).Take(blockSize).ToList()
                .Concat(data.Take(blockSize).ToList()).Concat(data.Skip(blockSize * 2).Take(data.Length - blockSize * 2))
                .ToArray();
        }

        private static readonly byte[] key;

        private static readonly byte[] initVector;

        private static ICryptoTransform encryptor;

        private static ICryptoTransform decryptor;
    }
}
