/*
 * Creates one random AES-256 key and IV per instance and encrypts byte arrays with them. The key
 * is exposed only after RSA encryption with the certificate from the PublicKey setting, and the IV
 * is exposed as Base64. The class also produces Base64 SHA-256 digests of files and Base64 MD5
 * digests of byte arrays.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace BeltaVo
{
    class Cryptography
    {
        /// <summary>
        /// SzyfrujAes copies this key and IV into a fresh RijndaelManaged on each call, so all
        /// arrays one instance encrypts share them.
        /// </summary>
        RijndaelManaged aes;

        public string IV { get; set; }

        public Cryptography()
        {
            aes = new RijndaelManaged();
            aes.KeySize = 256;
            aes.GenerateIV();
            aes.GenerateKey();
            IV = Convert.ToBase64String(aes.IV);
        }

        public string UtworzSkrotSHA256(string fileName)
        {
            SHA256 sha256 = SHA256.Create();
            using (FileStream fileStream = new FileStream(fileName, System.IO.FileMode.Open))
            {
                fileStream.Position = 0;
                // A 32-byte digest always gives 44 Base64 characters.
                return Convert.ToBase64String(sha256.ComputeHash(fileStream));
            }

        }


        public string HaszujMD5(byte[] byteArray)
        {
            using (var md5 = MD5.Create())
            {
                var hash_byte = md5.ComputeHash(byteArray);
                return Convert.ToBase64String(hash_byte);
            }
        }

        /// <summary>
        /// With the defaults (128-bit block, CBC, PKCS7), output rounds up to the next 16-byte
        /// multiple, and an aligned input gains a full block: 100 bytes give 112, and 96 also give
        /// 112.
        /// </summary>
        public byte[] SzyfrujAes(byte[] file)
        {

            try
            {
                
                using (var rijndaelManaged = new RijndaelManaged())
                {
                    rijndaelManaged.Key = aes.Key;
                    rijndaelManaged.IV = aes.IV;

                
                    using (var memoryStream = new System.IO.MemoryStream())
                    using (var cryptoTransform = rijndaelManaged.CreateEncryptor())
                    using (var cryptoStream = new CryptoStream(
                        memoryStream,
                        cryptoTransform,
                        CryptoStreamMode.Write))
                    {

                        cryptoStream.Write(file, 0, file.Length);
                        cryptoStream.FlushFinalBlock();

                        return memoryStream.ToArray();

                    }
                }
            }
            catch (CryptographicException ex)
            {
                throw new CryptographicException(ex.Message, ex);
            }
        }

        public string SzyfrujKluczAes()
        {
            
            X509Certificate2 cert = new X509Certificate2(BeltaVo.Properties.Settings.Default.PublicKey);


            try
            {
                byte[] cipherbytes;

                using (RSACryptoServiceProvider rsa = (RSACryptoServiceProvider)cert.PublicKey.Key)
                {
                    // false selects PKCS#1 v1.5 padding instead of OAEP.
                    cipherbytes = rsa.Encrypt(aes.Key, false);
                }

                return Convert.ToBase64String(cipherbytes);
            }
            catch (CryptographicException e)
            {
                MessageBox.Show(e.Message);
                return null;
            }
        }

    }
}
