/*
 * Encrypts and decrypts text with TripleDES and offers hex and MD5 helpers. Encrypt and Decrypt
 * build the same key, the MD5 hash of the UTF-8 bytes of the static key string, and use ECB mode
 * with PKCS7 padding. Ciphertext is passed around as Base64, so Decrypt only reverses what Encrypt
 * produced with the same key string. LicStatus depends on Decrypt to read licence keys.
 */
using System;
using System.Security.Cryptography;
using System.Text;

 

namespace TelsaTo.Services.Licence
{

    public sealed class Crypto
    {
        private static string key { get;  set; } = "LICENCE_ENCRYPTION_KEY_PLACEHOLDER";

        public static string Encrypt(string text)
        {
            using (var md5 = new MD5CryptoServiceProvider())
            {
                using (var tdes = new TripleDESCryptoServiceProvider())
                {
                    // MD5 yields 16 bytes, a key length TripleDES accepts.
                    tdes.Key = md5.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
                    tdes.Mode = CipherMode.ECB;
                    tdes.Padding = PaddingMode.PKCS7;

                    using (ICryptoTransform transform = tdes.CreateEncryptor())
                    {
                        byte[] textBytes = UTF8Encoding.UTF8.GetBytes(text);
                        // TransformFinalBlock encrypts the whole input in one call and always adds
                        // PKCS7 padding, so the length rounds up to the next multiple of 8. For
                        // example, 10 bytes become 16 and 16 bytes become 24.
                        byte[] bytes = transform.TransformFinalBlock(textBytes, 0, textBytes.Length);
                        return Convert.ToBase64String(bytes, 0, bytes.Length);
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors Encrypt. Input that is not Base64 throws FormatException, and a wrong key or
        /// damaged data usually throws CryptographicException on the padding. LicStatus.ChekLicence
        /// catches both.
        /// </summary>
        public static string Decrypt(string cipher)
        {
            using (var md5 = new MD5CryptoServiceProvider())
            {
                using (var tdes = new TripleDESCryptoServiceProvider())
                {
                    tdes.Key = md5.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
                    tdes.Mode = CipherMode.ECB;
                    tdes.Padding = PaddingMode.PKCS7;

                    using (ICryptoTransform transform = tdes.CreateDecryptor())
                    {
                        byte[] cipherBytes = Convert.FromBase64String(cipher);
                        byte[] bytes = transform.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
                        return UTF8Encoding.UTF8.GetString(bytes);
                    }
                }
            }
        }
        /// <summary>
        /// Encodes the text with the given encoding and writes each byte as two upper-case hex
        /// digits. For example, "Hi" in UTF-8 gives "4869".
        /// </summary>
        public static string ConvertStringToHex(string input, System.Text.Encoding encoding)
        {
            Byte[] stringBytes = encoding.GetBytes(input);
            StringBuilder sbBytes = new StringBuilder(stringBytes.Length * 2);
            foreach (byte b in stringBytes)
            {
                sbBytes.AppendFormat("{0:X2}", b);
            }
            return sbBytes.ToString();
        }

        /// <summary>
        /// Reverses ConvertStringToHex by reading two hex digits per byte, so "4869" gives "Hi". A
        /// non-hex digit makes Convert.ToByte throw FormatException, and an odd length makes the
        /// last Substring throw.
        /// </summary>
        public static string ConvertHexToString(String hexInput, System.Text.Encoding encoding)
        {
            int numberChars = hexInput.Length;
            byte[] bytes = new byte[numberChars / 2];
            for (int i = 0; i < numberChars; i += 2)
            {
                bytes[i / 2] = Convert.ToByte(hexInput.Substring(i, 2), 16);
            }
            return encoding.GetString(bytes);
        }

        //crypto2Hash function return MD5 hash
        public static string crypto2Hash(string text2hash)
        {
            byte[] hashValue;
            // The text is read as ASCII, so any character outside ASCII becomes '?' before
            // hashing.
            byte[] message = ASCIIEncoding.ASCII.GetBytes(text2hash);
            MD5CryptoServiceProvider hashString = new MD5CryptoServiceProvider();
            hashValue = hashString.ComputeHash(message);
            string hex = ByteArrayToString(hashValue);
            return hex;
        }
        private static string ByteArrayToString(byte[] arrInput)
        {
            int i;
            StringBuilder sOutput = new StringBuilder(arrInput.Length);
            for (i = 0; i < arrInput.Length - 1; i++)
            {
                sOutput.Append(arrInput[i].ToString("X2"));
            }
            return sOutput.ToString();
        }

         
    }
}
