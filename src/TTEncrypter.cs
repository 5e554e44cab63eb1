/*
 * Produces MD5 hex digests of strings, byte arrays and files, and encrypts or decrypts strings
 * with RC2, carrying the ciphertext as Base64. The three hashing methods share one static MD5
 * instance. EncryptRC2 and DecryptRC2 build identical key and IV arrays, which must stay equal for
 * decryption to give back the input.
 */
using UnityEngine;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Drawing.Imaging;
using ICSharpCode.SharpZipLib.Zip;

public class TTEncrypter
{
    static MD5 md5 = new MD5CryptoServiceProvider();

    /// <summary>
    /// 对字符串md5加密
    /// </summary>
    /// <param name="strText">输入字符串</param>
    /// <returns>加密字符串</returns>
    public static string MD5Encrypt(string strText)
    {
        // Encoding.Default is the platform's default encoding, so non-ASCII text can hash
        // differently on different platforms. The result is 32 uppercase hex digits.
        var md5Data = md5.ComputeHash(System.Text.Encoding.Default.GetBytes(strText));
        return System.BitConverter.ToString(md5Data).Replace("-", string.Empty);
    }

    /// <summary>
    /// 对数据进行md5加密
    /// </summary>
    /// <param name="content"></param>
    /// <returns></returns>
    public static string MD5EncryptByte(byte[] content)
    {
        // Same 32-digit uppercase format as MD5Encrypt.
        var md5Data = md5.ComputeHash(content);
        return System.BitConverter.ToString(md5Data).Replace("-", string.Empty);
    }

    /// <summary>
    /// 生成MD5摘要
    /// </summary>
    /// <param name="fileName">数据源</param>
    /// <returns>摘要</returns>
    public static string GetMD5HashFromFile(string fileName)
    {
        try
        {
            FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            byte[] retVal = md5.ComputeHash(file);
            file.Close();

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                // The digits are lowercase here, unlike the uppercase output of the two methods
                // above, so digests from different methods must be compared without regard to
                // case.
                sb.Append(retVal[i].ToString("x2"));
            }
            return sb.ToString();
        }
        catch (System.Exception ex)
        {
            UnityEngine.Debug.LogError("GetMD5HashFromFile() fail,error:" + ex.Message);
        }
        // Null means the file could not be read or hashed; the reason is only logged.
        return null;
    }

    /// <summary>
    /// RC2(bin) 方法加密
    /// </summary>
    /// <param name="strSource">需要加密的字符串</param>
    public static string EncryptRC2(string strSource)
    {

        string EncryptedStr;
        try
        {
            byte[] data = System.Text.Encoding.UTF8.GetBytes(strSource);

            // A 16-byte key and an 8-byte IV, which matches RC2's 64-bit block. The cipher runs in
            // the provider's default CBC mode with PKCS7 padding.
            byte[] key = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

            byte[] iv = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

            RC2CryptoServiceProvider rc2 = new RC2CryptoServiceProvider();
            rc2.IV = iv;
            rc2.Key = key;
            ICryptoTransform cryptoTransform = rc2.CreateEncryptor();
            MemoryStream ms = new MemoryStream();
            CryptoStream encrypter = new CryptoStream(ms, cryptoTransform, CryptoStreamMode.Write);
            encrypter.Write(data, 0, data.Length);
            // FlushFinalBlock adds the padding, so the output length rounds up to the next
            // multiple of 8: 5 input bytes give 8 cipher bytes (12 Base64 characters), and 8 input
            // bytes give 16 (24 characters).
            encrypter.FlushFinalBlock();
            EncryptedStr = Convert.ToBase64String(ms.ToArray());

        }
        catch (System.Exception)
        {
            // Any failure returns null instead of throwing.
            EncryptedStr = null;
        }
        return EncryptedStr;
    }

    /// <summary>
    /// RC2(bin) 方法解密
    /// </summary>
    /// <param name="Source">需要解密的字符串</param>
    public static string DecryptRC2(string Source)
    {

        string DecryptedStr;
        try
        {
            byte[] data = Convert.FromBase64String(Source);
            byte[] key = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

            byte[] iv = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

            RC2CryptoServiceProvider rc2 = new RC2CryptoServiceProvider();
            rc2.IV = iv;
            rc2.Key = key;
            System.IO.Stream dataStream = new MemoryStream(data, 0, data.Length);
            ICryptoTransform cryptodecryptor = rc2.CreateDecryptor();
            DecryptedStr = new StreamReader(new CryptoStream(dataStream, cryptodecryptor, CryptoStreamMode.Read), Encoding.UTF8).ReadToEnd();
        }
        catch (System.Exception)
        {
            // Malformed Base64, or a padding error from a different key or damaged data, also
            // returns null.
            DecryptedStr = null;
        }
        return DecryptedStr;
    }
}
