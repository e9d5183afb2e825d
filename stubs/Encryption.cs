// Stand-in for the outside encryption components (Encryption.ClsEncrypter, ZENVATRA_Components.ClsEncryption) that
// showroom systems use to pass loc_code/user_code to the pages and to store passwords. Deterministic: the same text
// always gives the same cipher. ClsEncrypter's text is base64 of AES; ClsEncryption reads the same cipher as the pages
// hand it over after Server.UrlEncode (only "=" and "/" turned back).
using System;
using System.Security.Cryptography;
using System.Text;

namespace Encryption
{
    public class ClsEncrypter
    {
        static readonly byte[] Key = Encoding.ASCII.GetBytes("DorviRa-showroom");
        static readonly byte[] IV = Encoding.ASCII.GetBytes("DorviRa-pages-iv");

        static byte[] Run(bool encrypt, byte[] data)
        {
            using (var aes = Aes.Create())
            using (var t = encrypt ? aes.CreateEncryptor(Key, IV) : aes.CreateDecryptor(Key, IV))
                return t.TransformFinalBlock(data, 0, data.Length);
        }

        public string Encrypt(string text)
        {
            return Convert.ToBase64String(Run(true, Encoding.UTF8.GetBytes(text)));
        }

        public string Decrypt(string text)
        {
            return Encoding.UTF8.GetString(Run(false, Convert.FromBase64String(text.Replace(' ', '+'))));
        }
    }
}

namespace ZENVATRA_Components
{
    public class ClsEncryption
    {
        public string Decrypt(string text)
        {
            return new Encryption.ClsEncrypter().Decrypt(text.Replace("%2b", "+").Replace("%2B", "+"));
        }
    }
}
