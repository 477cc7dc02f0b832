/*
 * Encrypts and decrypts strings with TripleDES in CBC mode with PKCS7 padding, keyed by the MD5
 * hash of the UTF-8 key string. EncryptString returns Base64 of the 8-byte IV followed by the
 * ciphertext, and DecryptString reads that same layout back. The two methods therefore only work
 * with each other's output under the same key string.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using SysDebug = System.Diagnostics.Debug;
using UnityDebug = UnityEngine.Debug;

namespace DalviRia
{
    public class EncryptionTool
    {
        //加密
        public static string EncryptString(string str, string key)
        {
            //TripleDESCryptoServiceProvider是一种建立在DES加密标准基础之上的加密类，是比较简单的对称算法。
            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
            UTF8Encoding utf8 = new UTF8Encoding();
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            // MD5 yields 16 bytes, a key length TripleDES accepts, so any key string maps to a
            // usable key.
            byte[] keyArray = md5.ComputeHash(utf8.GetBytes(key));
            des.Key = keyArray;
            des.Mode = CipherMode.CBC;  //加密使用模式，每次随机的IV放在密文前
            des.Padding = PaddingMode.PKCS7;
            byte[] dataArray = utf8.GetBytes(str);
            byte[] resultArray;
            try
            {
                // Because the IV is freshly random, encrypting the same text twice with the same
                // key gives different outputs.
                resultArray = des.IV.Concat(des.CreateEncryptor().TransformFinalBlock(dataArray, 0, dataArray.Length)).ToArray();
            }
            finally
            {
                // Clear releases both providers even when encryption throws; in that case the
                // exception still reaches the caller.
                des.Clear();
                md5.Clear();
            }
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        //解密
        public static string DecryptString(string str, string key)
        {
            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
            UTF8Encoding utf8 = new UTF8Encoding();
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] keyArray = md5.ComputeHash(utf8.GetBytes(key));
            des.Key = keyArray;
            des.Mode = CipherMode.CBC;  //加密使用模式，IV从密文前取出
            des.Padding = PaddingMode.PKCS7;

            byte[] dataArray;

            try
            {
                dataArray = Convert.FromBase64String(str);
                // TripleDES blocks are 8 bytes, so the first 8 bytes are the IV EncryptString
                // wrote and the rest is ciphertext.
                des.IV = dataArray.Take(8).ToArray();
                dataArray = des.CreateDecryptor().TransformFinalBlock(dataArray, 8, dataArray.Length - 8);
            }
            catch (Exception e)
            {
                // Bad Base64, input shorter than the IV, or a padding error from a wrong key all
                // end here. The method returns an empty string instead of throwing, and the
                // finally block still clears the providers.
                UnityDebug.LogError("DecryptString failed. return empty string." + e.Message);
                return "";
            }
            finally
            {
                des.Clear();
                md5.Clear();
            }
            return utf8.GetString(dataArray);
        }
    }
}
