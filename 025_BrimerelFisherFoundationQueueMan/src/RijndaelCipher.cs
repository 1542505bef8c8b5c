/*
 * Encrypts strings to Base64 text and decrypts such text back, using Rijndael with a 256-bit key,
 * 128-bit blocks, CBC mode and ISO10126 padding. On every call, PasswordDeriveBytes derives the
 * key and IV from the MD5 hex of c_key, so both actions rebuild the same pair and text encrypted
 * by GetString can be decrypted by it. GetMD5 turns a string into 32 lowercase hex characters and
 * feeds that derivation.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BrimerelFisher.Foundation.QueueManager
{
    /// <summary>
    /// Symmetric encryption and decryption of strings.
    /// </summary>
    public static class RijndaelCipher
    {
        /// <summary>
        /// Every key and IV derives from this value through GetMD5, so changing it leaves text
        /// encrypted earlier undecryptable.
        /// </summary>
        private const string c_key = "<encryption-key>";

        /// <summary>
        /// Describes an action, encrypt or decrypt.
        /// </summary>
        public enum Action
        {
            /// <summary>
            /// Encryption action.
            /// </summary>
            Encrypt,
            
            /// <summary>
            /// Decrytion action.
            /// </summary>
            Decrypt
        };

        /// <summary>
        /// Creates a md5 hash from a string input source.
        /// </summary>
        /// <param name="sourceString">An input string used by the algorithm.</param>
        /// <returns>The hash result.</returns>
        public static string GetMD5(string sourceString)
        {
            if (string.IsNullOrEmpty(sourceString))
            {
                throw new ArgumentNullException(sourceString, string.Format(null, "RijndaelCipher.GetMD5(string sourceString): null or empty sourceString"));
            }

            // ASCII encoding turns each non-ASCII character into '?', so strings that differ only
            // in such characters hash alike; MD5 yields 16 bytes.
            byte[] mdBytes = new MD5CryptoServiceProvider().ComputeHash(new ASCIIEncoding().GetBytes(sourceString));
            StringBuilder md5StringBuilder = new StringBuilder(32);
            for (int i = 0; i < mdBytes.Length; i++)
            {
                // "x2" writes each byte as two lowercase hex digits, for example 10 becomes "0a",
                // so 16 bytes give exactly 32 characters, matching the builder's capacity.
                md5StringBuilder.Append(mdBytes[i].ToString("x2", null));
            }
            return md5StringBuilder.ToString();
        }

        /// <summary>
        /// Gets a string after an encrypt or decrypt action.
        /// </summary>
        /// <param name="action">The kind of action. See Action.</param>
        /// <param name="inputText">The input string source.</param>
        /// <returns>The string after an encrypt or decrypt action.</returns>
        public static string GetString(Action action, string inputText)
        {
            if (string.IsNullOrEmpty(inputText))
            {
                throw new ArgumentNullException(inputText, string.Format(null, "RijndaelCipher.GetString(Action action, string inputText): null or empty inputText"));
            }

            string outputText = null;
            MemoryStream cipherStream = null;
            CryptoStream cryptoStream = null;

            try
            {
                RijndaelManaged algorithm = new RijndaelManaged();
                algorithm.KeySize = 256;
                algorithm.BlockSize = 128;
                algorithm.Mode = CipherMode.CBC;
                algorithm.Padding = PaddingMode.ISO10126;

                // The password is the MD5 hex of c_key, and the salt is the ASCII text of that hex
                // string's length, always "32", so every call derives the same bytes.
                PasswordDeriveBytes keyGen = new PasswordDeriveBytes(GetMD5(c_key), Encoding.ASCII.GetBytes(GetMD5(c_key).Length.ToString()));
                byte[] inputBytes = (action == Action.Encrypt) ? Encoding.Unicode.GetBytes(inputText) : Convert.FromBase64String(inputText);

                cipherStream = (action == Action.Encrypt) ? new MemoryStream() : new MemoryStream(inputBytes);
                // The key is taken before the IV, 32 bytes and then BlockSize/8 = 16, from the
                // fresh keyGen in both branches; swapping that order would derive a different pair
                // and break decryption.
                cryptoStream = new CryptoStream(cipherStream, (action == Action.Encrypt) ? algorithm.CreateEncryptor(keyGen.GetBytes(32), keyGen.GetBytes((algorithm.BlockSize / 8))) : algorithm.CreateDecryptor(keyGen.GetBytes(32), keyGen.GetBytes((algorithm.BlockSize / 8))), (action == Action.Encrypt) ? CryptoStreamMode.Write : CryptoStreamMode.Read);

                switch (action)
                {
                    case Action.Encrypt:
                        // Plaintext is UTF-16, so "ab" becomes 4 bytes, is padded to one 16-byte
                        // block, and yields 24 Base64 characters; FlushFinalBlock writes that
                        // padded block before the stream is read out.
                        cryptoStream.Write(inputBytes, 0, inputBytes.Length);
                        cryptoStream.FlushFinalBlock();
                        outputText = Convert.ToBase64String(cipherStream.ToArray());
                        break;
                    case Action.Decrypt:
                        // Ciphertext is always longer than its plaintext, so this buffer is large
                        // enough; only the byte count that Read returns is decoded, which leaves
                        // out the removed padding.
                        byte[] decryptText = new byte[inputBytes.Length];
                        outputText = Encoding.Unicode.GetString(decryptText, 0, cryptoStream.Read(decryptText, 0, decryptText.Length));
                        break;
                }
            }
            finally
            {
                if (cipherStream != null)
                {
                    cipherStream.Close();
                }
                if (cryptoStream != null)
                {
                    cryptoStream.Close();
                }
            }

            return outputText;
        }
    }
}
