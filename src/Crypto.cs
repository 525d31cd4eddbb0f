/*
 * Encrypts and decrypts strings with a password using AES-256 in CBC mode, and hashes strings with
 * SHA-1. encode draws a random 8-byte salt, has deriveKey build the key and IV from the password
 * and salt with repeated MD5, and returns Base64 of a fixed 8-byte header, the salt and the
 * ciphertext. decode reads the salt back from that layout and returns null on malformed input or
 * failed decryption instead of throwing.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

public static class CryptoExtensions
{
    /// <summary>
    /// Copies length elements from index into a new array; Array.Copy throws when that range runs
    /// past the end of data.
    /// </summary>
    public static T[] SubArray<T>(this T[] data, int index, int length)
    {
        T[] result = new T[length];
        Array.Copy(data, index, result, 0, length);
        return result;
    }
}

public class Crypto
{
    private static readonly byte[] AES_PREFIX = new byte[] { 0x53, 0x61, 0x6c, 0x74, 0x65, 0x64, 0x5f, 0x5f }; // Magic "Salted__"
    private const int AES_KEY_SIZE = 32; // Bytes
    private const int AES_IV_SIZE = 16;  // Bytes

	public Crypto()
    {
        
    }

    private class EncodeParams
    {
        public byte[] IV;
        public byte[] Key;
    }

    /// <summary>
    /// SHA-1 of the UTF-8 bytes is 20 bytes, which Base64 turns into a 28-character string.
    /// </summary>
    public static String hash64(String data)
    {
        SHA1Managed sha1 = new SHA1Managed();
        var hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(data));
        return Convert.ToBase64String(hash);
    }

    public static String encode(String text, String key)
    {
        // A fresh salt on each call makes two encodings of the same text and key differ, yet
        // decode can rebuild the key from the stored salt.
        byte[] salt = new byte[8];
        RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
        rng.GetBytes(salt);

        EncodeParams p = deriveKey(key, salt);

        AesManaged AES = new AesManaged();
        AES.Mode = CipherMode.CBC;
        AES.Padding = PaddingMode.PKCS7;
        AES.IV = p.IV;
        AES.Key = p.Key;

        byte[] plainTextBytes = System.Text.Encoding.UTF8.GetBytes(text);
        byte[] cipherBytes = AES.CreateEncryptor().TransformFinalBlock(plainTextBytes, 0, plainTextBytes.Length);

        // Output layout is header at bytes 0-7, salt at 8-15 and ciphertext from byte 16, which
        // decode depends on.
        byte[] cipherModifyed = ConcatArrays(AES_PREFIX, salt, cipherBytes);

        return System.Convert.ToBase64String(cipherModifyed);
    }

    private static T[] ConcatArrays<T>(params T[][] list)
    {
        var result = new T[list.Sum(a => a.Length)];
        int offset = 0;
        for (int x = 0; x < list.Length; x++) {
            list[x].CopyTo(result, offset);
            offset += list[x].Length;
        }
        return result;
    }

    private static EncodeParams deriveKey(String password, byte[] salt)
    {
        byte[] hash = new byte[0];
        byte[] passwordBytes = null;
        MD5 md5 = new MD5CryptoServiceProvider();
        UTF8Encoding utf8 = new UTF8Encoding();

        byte[] passwordData = utf8.GetBytes(password);
        byte[] combined = ConcatArrays(passwordData, salt);

        // Each MD5 round yields 16 bytes and hashes the previous digest (none in the first round)
        // followed by password and salt. 48 bytes are needed, so three rounds run: bytes 0-31
        // become the key and bytes 32-47 the IV.
        while (hash.Length < AES_KEY_SIZE + AES_IV_SIZE)
        {
            if (passwordBytes == null)
            {
                passwordBytes = md5.ComputeHash(combined);
            }
            else
            {
                passwordBytes = md5.ComputeHash(ConcatArrays(passwordBytes, combined));
            }
            hash = ConcatArrays(hash, passwordBytes);
        }

        return new EncodeParams()
        {
            IV = hash.SubArray(AES_KEY_SIZE, AES_IV_SIZE),
            Key = hash.SubArray(0, AES_KEY_SIZE)
        };
    }

    public static String decode(String ciphertext_str, String key)
    {
        byte[] cipherModifyed = null;

		try 
        {
            cipherModifyed = System.Convert.FromBase64String(ciphertext_str);
		} 
        catch (System.Exception) 
        {
            UnityEngine.Debug.Log("Base64 decode failed=" + ciphertext_str);
			return null;
		}

        if (cipherModifyed.Length <= AES_IV_SIZE)
        {
            return null;
        }

        // AES_IV_SIZE serves here as the 16-byte header length: the salt is bytes 8-15 and the
        // ciphertext starts at byte 16, so a 48-byte input leaves 32 ciphertext bytes.
        byte[] salt = cipherModifyed.SubArray(AES_PREFIX.Length, AES_PREFIX.Length);
        byte[] cipherBytes = cipherModifyed.SubArray(AES_IV_SIZE, cipherModifyed.Length - AES_IV_SIZE);

        // CBC ciphertext must be whole 16-byte blocks; any other length returns null before
        // decryption.
        if (cipherBytes.Length % AES_IV_SIZE != 0)
        {
            return null;
        }

        EncodeParams p = deriveKey(key, salt);

        AesManaged AES = new AesManaged();
        AES.Mode = CipherMode.CBC;
        AES.Padding = PaddingMode.PKCS7;
        AES.IV = p.IV;
        AES.Key = p.Key;

        // A wrong key or damaged data that fails the PKCS7 padding check is caught here and
        // returns null.
        try
        {
            byte[] decryptBytes = AES.CreateDecryptor().TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
            string decryptText = System.Text.Encoding.UTF8.GetString(decryptBytes);
            return decryptText;
        }
        catch (System.Exception)
        {
            UnityEngine.Debug.Log("AES decode failed");
            return null;
        }
    }
}
