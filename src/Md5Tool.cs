/*
 * Turns a string into an MD5 hex digest in three ways that differ in text encoding and hex
 * formatting. StrToMD5 hashes the GB2312 bytes and CalculateMD5Hash the UTF-8 bytes. Both give 32
 * lowercase hex characters and agree for plain ASCII input. getFileHash also hashes UTF-8 bytes
 * but writes each byte without padding.
 */
using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

public class Md5Tool
{
    public Md5Tool() { }

    public static string StrToMD5(string input)
    {
        // Non-ASCII text hashes differently here than in CalculateMD5Hash because its GB2312 bytes
        // differ from its UTF-8 bytes.
        byte[] strBytes = Encoding.GetEncoding("GB2312").GetBytes(input);
        MD5 md5 = new MD5CryptoServiceProvider();
        byte[] encryBytes = md5.ComputeHash(strBytes);
        string encryResult = "";

        for (int i = 0; i < encryBytes.Length; i++)
        {
            encryResult += encryBytes[i].ToString("x2");
        }
        return encryResult.ToLower();
    }

    /// <summary>
    /// 计算字符串的MD5值
    /// </summary>
    public static string CalculateMD5Hash(string input)
    {
        // step 1, calculate MD5 hash from input
        MD5 md5 = MD5.Create();
        byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(input);
        byte[] hash = md5.ComputeHash(inputBytes);

        // step 2, convert byte array to hex string
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            sb.Append(hash[i].ToString("X2"));
        }
        return sb.ToString().ToLower();
    }

    /// <summary>
    /// 计算字符串的MD5值（十六进制不补零）
    /// </summary>
    public static string getFileHash(string input)
    {
        try
        {
            byte[] InPutBytes = Encoding.UTF8.GetBytes(input);
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] hashBytes = md5.ComputeHash(InPutBytes);
            string retVal = "";
            foreach (byte x in hashBytes)
                retVal += Convert.ToString(x, 16);
            return retVal;
        }
        catch (FileNotFoundException e)
        {
            Console.WriteLine(e.Message);
            return string.Empty;
        }
    }
}
