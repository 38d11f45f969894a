using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace PatronPoints.Net
{
    /// <summary>
    /// AES encryption shared by the app and its web API: the API answers with JSON encrypted here,
    /// and the app keeps its stored member values encrypted with the same key.
    /// </summary>
    public class Encryption
    {
        static readonly byte[] Key = Encoding.UTF8.GetBytes("TmplAppPatronPtsAesKey2026Secret");
        static readonly byte[] IV = Encoding.UTF8.GetBytes("TmplAppPatronIV1");

        public static string Encrypt(string plainText)
        {
            if (string.IsNullOrEmpty(plainText))
            {
                return plainText;
            }

            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                aes.IV = IV;
                byte[] plain = Encoding.UTF8.GetBytes(plainText);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        public static string Decrypt(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return cipherText;
            }

            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                aes.IV = IV;
                byte[] cipher = Convert.FromBase64String(cipherText);
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }

        /// <summary>
        /// Reads the encrypted body of a web API answer, decrypts it and deserialises the JSON.
        /// </summary>
        public static async Task<T> DecryptResponse<T>(HttpResponseMessage response)
        {
            response.EnsureSuccessStatusCode();
            string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            return JsonConvert.DeserializeObject<T>(Decrypt(body));
        }
    }
}
