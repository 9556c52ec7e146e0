/*
 * Turns strings into Base64 AES-CBC ciphertext keyed by a passphrase, and back again. Encrypt and
 * Decrypt derive a 32-byte key with PBKDF2 from the passphrase, a fixed salt and 1001 iterations.
 * OldEncrypt and OldDecrypt derive their key with PasswordDeriveBytes and a null salt. All four
 * use the same fixed IV, so a ciphertext decrypts only with the pair that made it and the same
 * passphrase. Both decryptors return an empty string instead of throwing.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace LordaTra
{
    public static class StringAES
    {
        private const string keySalt = "SALT_PLACEHOLDER";      // At least 8 bytes long.
        private const Int32 keyIterations = 1001;       // IF Just 1000 your hackers adversary can do brute force atacks. 
        /// <summary>
        /// Divided by 8 where used: 256 / 8 = 32 key bytes, which selects AES-256.
        /// </summary>
        private const Int32 keysize = 256;              // Comparatively 256 bit key harder to Crack than 128 bit key  With .Net Fx RijndaelManaged Class
        /// <summary>
        /// Must encode to 16 bytes, the AES block size, because CreateEncryptor and CreateDecryptor
        /// reject an IV of another length.
        /// </summary>
        private const string initVector = "^8eW)2pC:1mT@3dK";    // IV length need to be 16 

        #region New Encrypt/Decrypt
        // Encrypts a string
        public static string Encrypt(string plainText, string passPhrase)
        {
            byte[] initVectorBytes = Encoding.UTF8.GetBytes(initVector);
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            // The same passphrase, salt and iteration count always give the same key, which is
            // what lets Decrypt rebuild it.
            byte[] keyBytes32 = new Rfc2898DeriveBytes(passPhrase, Encoding.ASCII.GetBytes(keySalt), keyIterations).GetBytes(keysize / 8);
            RijndaelManaged rij = new RijndaelManaged();    //CipherMode is CBC by default.
            rij.Mode = CipherMode.CBC;

            ICryptoTransform encryptor = rij.CreateEncryptor(keyBytes32, initVectorBytes);
            MemoryStream memoryStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
            // Writes the last padded block, because without this call the final partial block
            // never reaches the output. With the default PKCS7 padding, 20 plaintext bytes become
            // 32 ciphertext bytes, or 44 Base64 characters.
            cryptoStream.FlushFinalBlock();

            byte[] cipherTextBytes = memoryStream.ToArray();
            memoryStream.Close();
            cryptoStream.Close();
            return Convert.ToBase64String(cipherTextBytes);
        }

        // Decrypts a string
        public static string Decrypt(string cipherText, string passPhrase)
        {
            string plainText = "";

            try
            {
                // ASCII here and UTF8 in Encrypt give the same bytes only while the IV string
                // holds nothing but ASCII characters.
                byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
                byte[] cipherTextBytes = Convert.FromBase64String(cipherText);
                byte[] keyBytes32 = new Rfc2898DeriveBytes(passPhrase, Encoding.ASCII.GetBytes(keySalt), keyIterations).GetBytes(keysize / 8);
                RijndaelManaged rij = new RijndaelManaged();

                rij.Mode = CipherMode.CBC;
                ICryptoTransform decryptor = rij.CreateDecryptor(keyBytes32, initVectorBytes);
                MemoryStream memoryStream = new MemoryStream(cipherTextBytes);
                CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
                // Padding keeps the plaintext from being longer than the ciphertext, so this
                // length is always enough.
                byte[] plainTextBytes = new byte[cipherTextBytes.Length];
                // A wrong passphrase usually fails the padding check here and throws, which sends
                // control to the catch.
                int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
                plainText = Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                cryptoStream.Close();
                memoryStream.Close();
            }
            catch
            {
                // Bad Base64, a wrong key or corrupt data all end here. ConfigurationFile treats
                // the empty result as its cue to retry with OldDecrypt.
                plainText = "";
            }

            return plainText;
        }
        #endregion

        #region Legacy Encrypt/Decrypt
        // Encrypt but use old scheme
        public static string OldEncrypt(string plainText, string passPhrase)
        {
            byte[] initVectorBytes = Encoding.UTF8.GetBytes(initVector);
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            // With a null salt the key depends only on the passphrase, and text made here opens
            // only with OldDecrypt.
            byte[] keyBytes32 = new PasswordDeriveBytes(passPhrase, null).GetBytes(32);  // Equals 32 byte
            RijndaelManaged rij = new RijndaelManaged();
            rij.Mode = CipherMode.CBC;

            ICryptoTransform encryptor = rij.CreateEncryptor(keyBytes32, initVectorBytes);
            MemoryStream memoryStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
            cryptoStream.FlushFinalBlock();

            byte[] cipherTextBytes = memoryStream.ToArray();
            memoryStream.Close();
            cryptoStream.Close();
            return Convert.ToBase64String(cipherTextBytes);
        }

        // Decrypt but use old scheme
        public static string OldDecrypt(string cipherText, string passPhrase)
        {
            string plainText = "";

            try
            {
                byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
                byte[] cipherTextBytes = Convert.FromBase64String(cipherText);
                // Must match OldEncrypt's key derivation exactly, or decryption fails and the
                // method returns an empty string.
                byte[] keyBytes32 = new PasswordDeriveBytes(passPhrase, null).GetBytes(32);  // Equals 32 byte
                RijndaelManaged rij = new RijndaelManaged();

                rij.Mode = CipherMode.CBC;
                ICryptoTransform decryptor = rij.CreateDecryptor(keyBytes32, initVectorBytes);
                MemoryStream memoryStream = new MemoryStream(cipherTextBytes);
                CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
                byte[] plainTextBytes = new byte[cipherTextBytes.Length];
                int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
                plainText = Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                cryptoStream.Close();
                memoryStream.Close();
            }
            catch
            {
                plainText = "";
            }

            return plainText;
        }
        #endregion
    }
}
