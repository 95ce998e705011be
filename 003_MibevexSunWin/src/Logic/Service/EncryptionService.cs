using System;

namespace Mibevex.SunWin.Logic.Service
{
    /// <summary>
    /// Encrypts what the settings file stores (the authentication token) with a key bound to the
    /// Windows user and machine, so a copied settings file can't be read elsewhere.
    /// </summary>
    public static class EncryptionService
    {
        private static readonly AesStringEncryption encryption = new AesStringEncryption(Environment.UserName + "@" + Environment.MachineName);

        public static string Encrypt(string text) => encryption.EncryptString(text);

        public static string Decrypt(string textEncrypted) => encryption.DecryptString(textEncrypted);
    }
}
