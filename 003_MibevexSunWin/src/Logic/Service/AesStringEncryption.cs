/*
 * Encrypts and decrypts strings with AES, using a key derived from a passphrase given at
 * construction. EncryptString turns UTF-8 text into a random 16-byte IV followed by the
 * PKCS7-padded ciphertext, then encodes the result as Base64. DecryptString reverses these steps
 * and takes the IV back off the front. The key is derived on first use and cached, so both
 * directions share it.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Mibevex.SunWin.Logic.Service
{
    public class AesStringEncryption
    {
        /// <summary>
        /// Key size in bits; GetEncryptionKey derives 256 / 8 = 32 key bytes from it.
        /// </summary>
        const int _keySize = 256;
        const int _ivLength = 16;
        const PaddingMode _paddingMode = PaddingMode.PKCS7;

        static readonly byte[] _salt = new byte[0]; 

        string passphrase;
        private byte[] key;

        /// <summary>
        /// Derives the key from the passphrase on the first read and caches it; later reads return
        /// the same array.
        /// </summary>
        private byte[] Key
        {
            get
            {
                if (key == null)
                {
                    key = GetEncryptionKey(passphrase);
                }

                return key;
            }
        }

        public AesStringEncryption(string passphrase)
        {
            this.passphrase = passphrase;
        }

        public string EncryptString(string text)
        {
            ArgumentNullException.ThrowIfNull(text, nameof(text));

            byte[] encrypted;
            // Each call draws a fresh IV, so encrypting the same text twice gives different
            // output. Example: "hi" is 2 bytes, padded to one 16-byte block, prefixed with the
            // 16-byte IV to make 32 bytes, which is 44 Base64 characters. An empty string also
            // pads to a full block.
            byte[] decrypted = Encoding.UTF8.GetBytes(text);

            using (Aes aes = Aes.Create())
            {
                aes.Padding = _paddingMode;
                aes.KeySize = _keySize;
                aes.IV = GenerateIv();
                // Key is assigned after KeySize because setting KeySize discards any key already
                // set.
                aes.Key = Key;

                using (MemoryStream ms = new MemoryStream())
                {

                    using (ICryptoTransform encryptor = aes.CreateEncryptor())
                    {
                        using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                        {
                            cs.Write(decrypted, 0, decrypted.Length);
                        }

                        // ToArray runs after the CryptoStream is disposed, which writes the final
                        // padded block; MemoryStream.ToArray still works on the closed stream.
                        var encryptedData = ms.ToArray();
                        encrypted = CombineIvData(aes.IV, encryptedData);
                    }
                }
            }
            return Convert.ToBase64String(encrypted);
        }

        public string DecryptString(string textEncrypted)
        {
            ArgumentNullException.ThrowIfNull(textEncrypted, nameof(textEncrypted));

            byte[] decrypted;

            using (Aes aes = Aes.Create())
            {
                // Malformed Base64 throws FormatException here, and input that decodes to fewer
                // than 16 bytes fails in GetIv or RemoveIv.
                var combinedIvData = Convert.FromBase64String(textEncrypted);

                aes.Padding = _paddingMode;
                aes.KeySize = _keySize;
                aes.IV = GetIv(combinedIvData);
                aes.Key = Key;

                var data = RemoveIv(combinedIvData);

                using (MemoryStream ms = new MemoryStream())
                {
                    using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    {
                        using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Write))
                        {
                            cs.Write(data, 0, data.Length);
                        }
                    }

                    // Padding is checked when cs is disposed, so a wrong passphrase or altered
                    // data usually shows up there as a CryptographicException, before ToArray.
                    decrypted = ms.ToArray();
                }
            }

            return Encoding.UTF8.GetString(decrypted);
        }

        private byte[] GetEncryptionKey(string passphrase)
        {
#pragma warning disable SYSLIB0041 // Type or member is obsolete
            return new PasswordDeriveBytes(passphrase, _salt, "SHA512", 129).GetBytes(_keySize / 8);
#pragma warning restore SYSLIB0041 // Type or member is obsolete
        }

        private byte[] GenerateIv()
        {
            using (var rng = RandomNumberGenerator.Create())
            {
                var iv = new byte[_ivLength];
                rng.GetBytes(iv);
                return iv;
            }
        }

        private byte[] GetIv(byte[] ivdata)
        {
            var iv = new byte[_ivLength];
            Array.Copy(ivdata, 0, iv, 0, _ivLength);
            return iv;
        }

        /// <summary>
        /// Returns everything after the first 16 bytes, which is the ciphertext written by
        /// EncryptString.
        /// </summary>
        private byte[] RemoveIv(byte[] ivdata)
        {
            var iv = new byte[ivdata.Length - _ivLength];
            Array.Copy(ivdata, _ivLength, iv, 0, ivdata.Length - _ivLength);
            return iv;
        }

        private byte[] CombineIvData(byte[] iv, byte[] data)
        {
            var combinedIvData = new byte[data.Length + iv.Length];

            iv.CopyTo(combinedIvData, 0);
            // Data starts at offset _ivLength, which equals iv.Length for IVs made by GenerateIv.
            data.CopyTo(combinedIvData, _ivLength);

            return combinedIvData;
        }
    }
}
