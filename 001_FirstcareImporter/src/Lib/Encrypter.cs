/*
 * Encrypts a short string with AES to Base64 and back, with the caller supplying the IV and key as
 * strings. Both methods set up RijndaelManaged the same way (128-bit block and key, CBC, PKCS7),
 * so Decrypt recovers text only when given the same IV and key that Encrypt used. DataRepository
 * uses it to store the login password.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace FirstcareImporter.Lib
{
    class Encrypter
    {

        /// <summary>
        /// The text is written as UTF-8, the StreamWriter default. Disposing the writer makes the
        /// CryptoStream flush its final padded block, and only then is the MemoryStream read. For
        /// example, a 5-byte text pads to one 16-byte block, which gives 24 Base64 characters.
        /// </summary>
        public static String Encrypt(String text, String iv, String key)
        {
            using (var ra = new RijndaelManaged())
            {

                ra.BlockSize = 128;
                ra.KeySize = 128;
                ra.Mode = CipherMode.CBC;
                ra.Padding = PaddingMode.PKCS7;
                ra.IV = Encoding.UTF8.GetBytes(iv);
                ra.Key = Encoding.UTF8.GetBytes(key);

                ICryptoTransform encryptor = ra.CreateEncryptor(ra.Key, ra.IV);

                byte[] resultBytes;

                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                    {
                        using (var sw = new StreamWriter(cs))
                        {
                            sw.Write(text);
                        }
                        resultBytes = ms.ToArray();
                    }
                }

                return Convert.ToBase64String(resultBytes);
            }
        }


        /// <summary>
        /// Returns only the first line of the decrypted text, and returns "" on any exception, such
        /// as bad Base64 or invalid padding.
        /// </summary>
        public static String Decrypt(String cipher, String iv, String key)
        {
            try
            {
                using (var ra = new RijndaelManaged())
                {

                    ra.BlockSize = 128;
                    ra.KeySize = 128;
                    ra.Mode = CipherMode.CBC;
                    ra.Padding = PaddingMode.PKCS7;
                    ra.IV = Encoding.UTF8.GetBytes(iv);
                    ra.Key = Encoding.UTF8.GetBytes(key);

                    ICryptoTransform decryptor = ra.CreateDecryptor(ra.Key, ra.IV);

                    String result = string.Empty;

                    using (var ms = new MemoryStream(Convert.FromBase64String(cipher)))
                    {
                        using (var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                        {
                            using (var sr = new StreamReader(cs))
                            {
                                result = sr.ReadLine();
                            }
                        }
                    }

                    return result;
                }
            }
            catch (Exception e)
            {
                return "";
            }
        }
    }

}
