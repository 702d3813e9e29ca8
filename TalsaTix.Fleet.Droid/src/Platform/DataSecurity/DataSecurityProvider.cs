/*
 * Encrypts strings to Base64 ciphertext and back with RijndaelManaged, taking the key and IV from
 * PBKDF2 (Rfc2898DeriveBytes) over the given password. The PBKDF2 salt is itself derived from the
 * two constants, so a given password always maps to the same key and IV. Each public method
 * catches any exception, reports it through ErrorHandler and returns its input unchanged. The
 * one-argument overloads use PrivateEncryptionKey.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using TalsaTix.Fleet.Utilities;
using TalsaTix.Fleet.Utilities.Platform.DataSecurity;

namespace TalsaTix.Fleet.Droid.Platform.DataSecurity
{
    /// <summary>
    /// Encrypts and decrypts text with a key derived from a password and the salt.
    /// </summary>
    public class DataSecurityProvider : IDataSecurityProvider
    {
        private const string SaltKey = "<salt-key>";

        private const string PrivateEncryptionKey = "<private-encryption-key>";

        public string EncryptText(string textToEncrypt, string encryptionKey)
        {
            try
            {
                var algorithm = GetAlgorithm(encryptionKey);

                // Blank input is returned as is, but only after key derivation, so a failure in
                // derivation still ends in the catch.
                if (string.IsNullOrWhiteSpace(textToEncrypt))
                {
                    return textToEncrypt;
                }

                using (var encryptor = algorithm.CreateEncryptor(algorithm.Key, algorithm.IV))
                {
                    var inBytes = Encoding.UTF8.GetBytes(textToEncrypt);
                    var outBytes = InMemoryCrypt(inBytes, encryptor);

                    // Base64 turns the binary ciphertext into storable text, which DecryptText
                    // reverses with FromBase64String.
                    return Convert.ToBase64String(outBytes);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(ex, true);
            }

            // Reached only after an exception, so the original text comes back.
            return textToEncrypt;
        }

        public string EncryptText(string textToEncrypt)
        {
            return EncryptText(textToEncrypt, PrivateEncryptionKey);
        }

        public string DecryptText(string encryptedText, string encryptionKey)
        {
            try
            {
                var algorithm = GetAlgorithm(encryptionKey);

                if (string.IsNullOrWhiteSpace(encryptedText))
                {
                    return encryptedText;
                }

                using (var decryptor = algorithm.CreateDecryptor(algorithm.Key, algorithm.IV))
                {
                    // Text that is not valid Base64 throws FormatException here and ends in the
                    // catch, which returns the input unchanged.
                    var inBytes = Convert.FromBase64String(encryptedText);
                    var outBytes = InMemoryCrypt(inBytes, decryptor);
                    return Encoding.UTF8.GetString(outBytes);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(ex, true);
            }

            return encryptedText;
        }

        public string DecryptText(string encryptedText)
        {
            return DecryptText(encryptedText, PrivateEncryptionKey);
        }

        static byte[] GetSaltKey()
        {
            var salt = Encoding.ASCII.GetBytes(SaltKey);

            using (var pwdGen = new Rfc2898DeriveBytes(PrivateEncryptionKey, salt))
            {
                // Produces 256 bytes of salt for the second derivation, and they are the same on
                // every call because both inputs are constants.
                return pwdGen.GetBytes(256);
            }
        }

        static byte[] InMemoryCrypt(byte[] data, ICryptoTransform transform)
        {
            using (var memory = new MemoryStream())
            {
                using (var stream = new CryptoStream(memory, transform, CryptoStreamMode.Write))
                {
                    stream.Write(data, 0, data.Length);
                }
                // The CryptoStream is disposed before ToArray so that its final padded block is
                // flushed into memory. MemoryStream.ToArray still works after the stream is
                // closed.
                return memory.ToArray();
            }
        }

        static RijndaelManaged GetAlgorithm(string encryptionKey)
        {
            using (var pwdGen = new Rfc2898DeriveBytes(encryptionKey, GetSaltKey()))
            {
                var algorithm = new RijndaelManaged();
                // With RijndaelManaged defaults of a 256-bit key and a 128-bit block, this draws
                // 32 key bytes and then 16 IV bytes from one PBKDF2 stream.
                var bytesForKey = algorithm.KeySize / 8;
                var bytesForIV = algorithm.BlockSize / 8;

                algorithm.Key = pwdGen.GetBytes(bytesForKey);
                algorithm.IV = pwdGen.GetBytes(bytesForIV);

                return algorithm;
            }
        }
    }
}
