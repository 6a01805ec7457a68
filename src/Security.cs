/*
 * Holds string helpers for DES, TripleDES, MD5, RSA and SecureString conversion, all built on the
 * .NET crypto service providers. The symmetric methods take their IV, and for TripleDES the
 * fallback key, from the DefaultKey property, so text must be decrypted with the same pair it was
 * encrypted with. Program uses TripleDESDecrypt with a null key to read its launch argument. The
 * DES pair returns an empty string on bad input, and DESDecrypt also does so on any failure. The
 * TripleDES and RSA methods let exceptions propagate.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security;
using System.Text;

namespace TrainUpdate
{
    public class Security
    {
        /// <summary>
        /// Shared secret text: TripleDES uses it whole as the fallback key, and the DES and
        /// TripleDES methods use its first 12 characters to build the IV.
        /// </summary>
        private static string DefaultKey
        {
            get { return "REPLACEWITHYOURBASE64KEYVALUE000"; }
        }


        /// <summary>
        /// DES加密字符串
        /// </summary>
        /// <param name="EncryptString">待加密的字符串</param>
        /// <param name="EncryptKey">加密密钥,要求为8位,和解密一致</param>
        /// <returns>加密成功返回加密后的字符串，失败返回空串</returns>
        public static string DESEncrypt(string EncryptString, string EncryptKey)
        {
            // Null or empty text, or a key whose length is not exactly 8 characters, yields an
            // empty string without encrypting.
            string result = string.Empty;
            if (string.IsNullOrEmpty(EncryptString) || string.IsNullOrEmpty(EncryptKey) ||
                EncryptKey.Length != 8) return result;
            byte[] key = Encoding.UTF8.GetBytes(DefaultKey.Substring(0, 12));
            byte[] keyIV = Encoding.UTF8.GetBytes(EncryptKey);
            byte[] byteEncryptString = Encoding.UTF8.GetBytes(EncryptString);
            DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
            using (MemoryStream mstream = new MemoryStream())
            {
                // The caller's 8-character key is passed as the DES key and the DefaultKey prefix
                // bytes as the IV, so DESDecrypt needs the same key to reverse it.
                CryptoStream cstream = new CryptoStream(mstream, provider.CreateEncryptor(keyIV, key),
                    CryptoStreamMode.Write);
                cstream.Write(byteEncryptString, 0, byteEncryptString.Length);
                cstream.FlushFinalBlock();
                result = Convert.ToBase64String(mstream.ToArray());
            }

            provider.Clear();
            return result;
        }


        /// <summary>
        /// DES解密字符串
        /// </summary>
        /// <param name="DecryptString">待解密的字符串</param>
        /// <param name="DecryptKey">解密密钥,因和加密密钥相同,故这里要求为8位</param>
        /// <returns>解密成功返回解密后的字符串，失败返回空串</returns>
        public static string DESDecrypt(string DecryptString, string DecryptKey)
        {
            string result = string.Empty;
            // Applies the same input checks as DESEncrypt, so an empty string means either bad
            // input or a failed decryption.
            if (string.IsNullOrEmpty(DecryptString) || string.IsNullOrEmpty(DecryptKey) ||
                DecryptKey.Length != 8) return result;
            byte[] key = Encoding.UTF8.GetBytes(DefaultKey.Substring(0, 12));
            byte[] keyIV = Encoding.UTF8.GetBytes(DecryptKey);
            DESCryptoServiceProvider provider = null;
            MemoryStream mstream = null;
            CryptoStream cstream = null;
            try
            {
                byte[] byteDecryptString = Convert.FromBase64String(DecryptString);
                provider = new DESCryptoServiceProvider();
                using (mstream = new MemoryStream())
                {
                    using (cstream = new CryptoStream(mstream, provider.CreateDecryptor(keyIV, key),
                               CryptoStreamMode.Write))
                    {
                        cstream.Write(byteDecryptString, 0, byteDecryptString.Length);
                        cstream.FlushFinalBlock();
                        result = Encoding.UTF8.GetString(mstream.ToArray());
                    }
                }
            }
            catch
            {
                // Covers invalid Base64, a wrong key or bad padding, so callers cannot tell a
                // failure apart from an encrypted empty string.
                result = string.Empty;
            }
            finally
            {
                if (provider != null) provider.Clear();
                if (mstream != null)
                {
                    mstream.Close();
                    mstream.Dispose();
                }
            }

            return result;
        }

        /// <summary>
        /// 3DES加密
        /// </summary>
        /// <param name="data">加密的字符串</param>
        /// <param name="key">密钥如果为空就为客户端密钥</param>
        /// <returns></returns>
        public static string TripleDESEncrypt(string data, string key)
        {
            // Null or empty key falls back to DefaultKey; any key given must be Base64 text whose
            // decoded length TripleDES accepts, or CreateEncryptor throws.
            if (string.IsNullOrEmpty(key)) key = DefaultKey;
            string result = string.Empty;
            byte[] toEncryptArray = Encoding.UTF8.GetBytes(data);
            TripleDESCryptoServiceProvider provider = new TripleDESCryptoServiceProvider();
            // The IV comes from Base64-decoding the first 12 characters of DefaultKey, and
            // TripleDESDecrypt decodes the same prefix so the two methods match.
            using (ICryptoTransform cTransform = provider.CreateEncryptor(Convert.FromBase64String(key),
                       Convert.FromBase64String(DefaultKey.Substring(0, 12))))
            {
                byte[] toBytes = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                provider.Clear();
                result = Convert.ToBase64String(toBytes);
            }

            return result;
        }

        /// <summary>
        /// 3DES解密
        /// </summary>
        /// <param name="data">解密的字符串</param>
        /// <param name="key">密钥如果为空就为客户端密钥</param>
        /// <returns></returns>
        public static string TripleDESDecrypt(string data, string key)
        {
            if (string.IsNullOrEmpty(key)) key = DefaultKey;
            string result = string.Empty;
            // Input must be Base64 produced by TripleDESEncrypt with the same key, or the decode
            // or TransformFinalBlock throws.
            byte[] toEncryptArray = Convert.FromBase64String(data);
            TripleDESCryptoServiceProvider provider = new TripleDESCryptoServiceProvider();
            using (ICryptoTransform cTransform = provider.CreateDecryptor(Convert.FromBase64String(key),
                       Convert.FromBase64String(DefaultKey.Substring(0, 12))))
            {
                byte[] toBytes = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                provider.Clear();
                result = Encoding.UTF8.GetString(toBytes);
            }

            return result;
        }


        /// <summary>
        /// 获取MD5加密字符串
        /// </summary>
        /// <param name="data"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public static string GetMD5(string data, Encoding encoding)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] b = md5.ComputeHash(encoding.GetBytes(data));
            md5.Clear();
            StringBuilder sb = new StringBuilder();
            // Writes each hash byte as two lowercase hex digits, so the 16-byte MD5 digest becomes
            // a 32-character string.
            for (int offset = 0; offset < b.Length; offset++)
                sb.Append(b[offset].ToString("x2"));
            return sb.ToString();
        }

        /// <summary>
        /// 获取RSA秘钥
        /// </summary>
        /// <param name="PrivateKey">私钥</param>
        /// <param name="PublicKey">公钥</param>
        public static void GetRSAKey(ref string PrivateKey, ref string PublicKey)
        {
            // A new provider generates a fresh key pair, so each call returns a different pair;
            // the private XML includes the public parameters as well.
            RSACryptoServiceProvider provider = new RSACryptoServiceProvider();
            PrivateKey = provider.ToXmlString(true);
            PublicKey = provider.ToXmlString(false);
        }

        /// <summary>
        /// RSA加密
        /// </summary>
        /// <param name="EncryptString"></param>
        /// <param name="publickey"></param>
        /// <returns></returns>
        public static string RSAEncrypt(string EncryptString, string publickey)
        {
            RSACryptoServiceProvider provider = new RSACryptoServiceProvider();
            byte[] toEncryptArray = Encoding.UTF8.GetBytes(EncryptString);

            provider.FromXmlString(publickey);
            // PKCS#1 v1.5 padding takes 11 bytes per block, so a 1024-bit key gives 128 − 11 = 117
            // plaintext bytes per chunk.
            int bufferSize = (provider.KeySize / 8) - 11;
            byte[] buffer = new byte[bufferSize];
            MemoryStream msInput = new MemoryStream(toEncryptArray);
            MemoryStream msOutput = new MemoryStream();
            // Encrypts the input in chunks, and each chunk yields one key-size ciphertext block.
            // With a 1024-bit key, 300 bytes split into 117, 117 and 66 and produce 3 × 128 = 384
            // bytes.
            int readLen = msInput.Read(buffer, 0, bufferSize);
            while (readLen > 0)
            {
                byte[] dataToEnc = new byte[readLen];
                Array.Copy(buffer, 0, dataToEnc, 0, readLen);
                byte[] encData = provider.Encrypt(dataToEnc, false);
                msOutput.Write(encData, 0, encData.Length);
                readLen = msInput.Read(buffer, 0, bufferSize);
            }

            msInput.Close();
            byte[] result = msOutput.ToArray();
            msOutput.Close();
            provider.Clear();
            return Convert.ToBase64String(result);
        }

        /// <summary>
        /// RSA 解密
        /// </summary>
        /// <param name="DecryptString"></param>
        /// <param name="privatekey"></param>
        /// <returns></returns>
        public static string RSADecrypt(string DecryptString, string privatekey)
        {
            RSACryptoServiceProvider provider = new RSACryptoServiceProvider();
            provider.FromXmlString(privatekey);
            byte[] toDecryptArray = Convert.FromBase64String(DecryptString);
            // Reads whole key-size blocks, matching the blocks RSAEncrypt writes. The 384-byte
            // example splits back into three 128-byte blocks, and their plaintexts are joined
            // before UTF-8 decoding.
            int bufferSize = provider.KeySize / 8;
            byte[] buffer = new byte[bufferSize];
            MemoryStream msInput = new MemoryStream(toDecryptArray);
            MemoryStream msOutput = new MemoryStream();
            int readLen = msInput.Read(buffer, 0, bufferSize);
            while (readLen > 0)
            {
                byte[] dataToDec = new byte[readLen];
                Array.Copy(buffer, 0, dataToDec, 0, readLen);
                byte[] decData = provider.Decrypt(dataToDec, false);
                msOutput.Write(decData, 0, decData.Length);
                readLen = msInput.Read(buffer, 0, bufferSize);
            }

            msInput.Close();
            byte[] result = msOutput.ToArray();
            msOutput.Close();
            provider.Clear();

            return Encoding.UTF8.GetString(result);
        }


        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static SecureString EncryptText(string key)
        {
            // Copies the text one character at a time into a SecureString, which is left writable
            // and owned by the caller.
            SecureString ss = new SecureString();
            foreach (char c in key)
                ss.AppendChar(c);
            return ss;
        }


        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="ss"></param>
        /// <returns></returns>
        public static string DecryptText(SecureString ss)
        {
            string result = string.Empty;
            // Copies the SecureString into an unmanaged BSTR and reads it back as an ordinary
            // string, and any failure while reading returns an empty string.
            IntPtr bstr = Marshal.SecureStringToBSTR(ss);
            try
            {
                result = Marshal.PtrToStringBSTR(bstr);
            }
            catch
            {
                // ignored
            }

            return result;
        }

        /// <summary>
        /// 释放
        /// </summary>
        /// <param name="ss"></param>
        public static void EncryptDispose(SecureString ss)
        {
            // Makes a new BSTR copy of the SecureString, then zeroes and frees that copy straight
            // away.
            IntPtr bstr = Marshal.SecureStringToBSTR(ss);
            Marshal.ZeroFreeBSTR(bstr);
        }
    }
}
