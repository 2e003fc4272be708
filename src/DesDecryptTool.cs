/*
 * Symmetric DES helpers for strings and files. The key is taken from the first eight characters of
 * a key string, and every method uses the same fixed IV. String encryption runs UTF-8 bytes
 * through a CryptoStream into memory and returns Base64; decryption decodes the Base64, decrypts,
 * and decodes the result as UTF-8. The file methods stream input in 100-byte chunks through the
 * same transform into an output file. Overloads without a key use DEFAULT_ENCRYPT_KEY and catch
 * every exception, returning an empty string or doing nothing.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

public class DesDecryptTool
{
    /// <summary>
    /// 默认密钥
    /// </summary>
    public const string DEFAULT_ENCRYPT_KEY = "YOUR_KEY";

    #region DESEncrypt DESEncrypt加密

    /// <summary>
    /// Any failure, including null input, yields string.Empty, so callers cannot tell a failure
    /// from empty output.
    /// </summary>
    public static string DesEncrypt(string strText)
    {
        try
        {
            return DesEncrypt(strText, DEFAULT_ENCRYPT_KEY);
        }
        catch
        {
            return string.Empty;
        }
        
    }

    /// <summary>
    /// The text must be Base64 produced by DesEncrypt with the same key; bad Base64 or a padding
    /// error ends as string.Empty.
    /// </summary>
    public static string DesDecrypt(string strText)
    {

        try
        {
            return DesDecrypt(strText, DEFAULT_ENCRYPT_KEY);
        }
        catch
        {
            return string.Empty;
        }
    }
    #endregion

    #region DESEncrypt DESEncrypt加密
    /// <summary>
    /// DES加密字符串
    /// </summary>
    /// <param name="strText">待加密的字符串</param>
    /// <param name="strEncrKey">加密密钥,要求为8位</param>
    public static string DesEncrypt(string strText, string strEncrKey)
    {
        byte[] byKey = null;
        byte[] IV = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };

        // Substring throws when the key has fewer than eight characters. Non-ASCII characters make
        // the UTF-8 key longer than the eight bytes DES needs, and CreateEncryptor then throws.
        byKey = Encoding.UTF8.GetBytes(strEncrKey.Substring(0, 8));

        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        byte[] inputByteArray = Encoding.UTF8.GetBytes(strText);
        MemoryStream ms = new MemoryStream();

        CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(byKey, IV), CryptoStreamMode.Write);

        cs.Write(inputByteArray, 0, inputByteArray.Length);
        // FlushFinalBlock writes the padded last block. DESCryptoServiceProvider defaults to CBC
        // with PKCS7 padding, so a 5-byte text becomes 8 bytes (12 Base64 characters), and an
        // 8-byte text gains a full extra block, giving 16 bytes (24 characters).
        cs.FlushFinalBlock();
        return Convert.ToBase64String(ms.ToArray());
    }
    #endregion

    #region DesDecrypt DES解密

    /// <summary>
    /// DES解密字符串
    /// </summary>
    /// <param name="strText">待解密的字符串</param>
    /// <param name="sDecrKey">解密密钥,要求为8位,和加密密钥相同</param>
    public static string DesDecrypt(string strText, string sDecrKey)
    {
        byte[] byKey = null;
        byte[] IV = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };
        byte[] inputByteArray = new Byte[strText.Length];

        byKey = Encoding.UTF8.GetBytes(sDecrKey.Substring(0, 8));
        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        // The decoded length must be a multiple of eight bytes and carry valid padding; otherwise
        // FlushFinalBlock throws.
        inputByteArray = Convert.FromBase64String(strText);
        MemoryStream ms = new MemoryStream();
        CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(byKey, IV), CryptoStreamMode.Write);

        cs.Write(inputByteArray, 0, inputByteArray.Length);
        cs.FlushFinalBlock();
        Encoding encoding = new UTF8Encoding();
        return encoding.GetString(ms.ToArray());

    }
    #endregion

    #region FileDesEncrypt 文件DES加密(byte类型)
    public static void FileDesEncrypt(string m_InFilePath, string m_OutFilePath)
    {
        try
        {
            // Calls the three-argument file overload, not the string one. Exceptions such as a
            // missing input file are swallowed, so nothing signals failure.
            DesEncrypt(m_InFilePath, m_OutFilePath, DEFAULT_ENCRYPT_KEY);
        }
        catch
        {
            
        }
        
    }

    public static void FileDesDecrypt(string m_InFilePath, string m_OutFilePath)
    {
        try
        {
            DesDecrypt(m_InFilePath, m_OutFilePath, DEFAULT_ENCRYPT_KEY);
        }
        catch
        {
            
        }
    }
    /// <summary>
    /// 文件DES加密
    /// </summary>
    /// <param name="m_InFilePath">示例：c:\test\incoming.tar.gz</param>
    /// <param name="m_OutFilePath">示例：c:\test\incoming.encrypt.tar.gz</param>
    /// <param name="strEncrKey">密钥(8个字符以上)</param>
    public static void DesEncrypt(string m_InFilePath, string m_OutFilePath, string strEncrKey)
    {
        byte[] byKey = null;
        byte[] IV = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };
        byKey = Encoding.UTF8.GetBytes(strEncrKey.Substring(0, 8));

        FileStream m_InStream = new FileStream(m_InFilePath, FileMode.Open, FileAccess.Read);
        FileStream m_OutStream = new FileStream(m_OutFilePath, FileMode.OpenOrCreate, FileAccess.Write);
        // OpenOrCreate keeps an existing file's length, so truncating here stops old bytes from
        // trailing the new output.
        m_OutStream.SetLength(0);
        byte[] m_Buffer = new byte[100];
        long m_lTotalBytes = 0;
        long m_lTotalBytesToRead = m_InStream.Length;

        int m_lBytesRead;
        //实现DES加密接口
        DES des = new DESCryptoServiceProvider();
        CryptoStream m_DESEncrypt = new CryptoStream(m_OutStream, des.CreateEncryptor(byKey, IV), CryptoStreamMode.Write);

        // The loop ends once the bytes read reach the input length measured at open; a 250-byte
        // file is read as 100, 100 and 50.
        while (m_lTotalBytes < m_lTotalBytesToRead)
        {
            m_lBytesRead = m_InStream.Read(m_Buffer, 0, 100);
            m_DESEncrypt.Write(m_Buffer, 0, m_lBytesRead);
            m_lTotalBytes = m_lTotalBytes + m_lBytesRead;
        }

        // Closing the CryptoStream flushes the padded final block into the output file before the
        // file streams are closed.
        m_DESEncrypt.Close();
        m_OutStream.Close();
        m_InStream.Close();

    }

    public static void DesDecrypt(string m_InFilePath, string m_OutFilePath, string sDecrKey)
    {
        byte[] byKey = null;
        byte[] IV = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };
        byKey = Encoding.UTF8.GetBytes(sDecrKey.Substring(0, 8));

        FileStream m_InStream = new FileStream(m_InFilePath, FileMode.Open, FileAccess.Read);
        FileStream m_OutStream = new FileStream(m_OutFilePath, FileMode.OpenOrCreate, FileAccess.Write);
        m_OutStream.SetLength(0);
        //Buffer for reading data 
        byte[] m_Buffer = new byte[100];
        //The total bytes which has been read from stream 
        long m_lTotalBytes = 0;
        //Total bytes to be read from stream 
        long m_lTotalBytesToRead = m_InStream.Length;

        int m_lBytesRead;
        //实现DES解密接口
        DES des = new DESCryptoServiceProvider();
        CryptoStream m_DESEncrypt = new CryptoStream(m_OutStream, des.CreateDecryptor(byKey, IV), CryptoStreamMode.Write);

        while (m_lTotalBytes < m_lTotalBytesToRead)
        {
            m_lBytesRead = m_InStream.Read(m_Buffer, 0, 100);
            m_DESEncrypt.Write(m_Buffer, 0, m_lBytesRead);
            m_lTotalBytes = m_lTotalBytes + m_lBytesRead;
        }

        m_DESEncrypt.Close();
        m_OutStream.Close();
        m_InStream.Close();
    }
    #endregion
}
