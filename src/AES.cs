/*
 * Encrypts a string with AES (Rijndael with 128-bit blocks and zero padding) and returns Base64;
 * Decrypt reverses it. Both methods use the same static key and a fixed IV of 16 zero bytes.
 * Encrypt puts a fixed 16-character prefix before the text, and Decrypt drops exactly 16 decrypted
 * bytes, so the two only work as a pair.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public class AES
{
    private static byte[] key =
    {
        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
    };

    public static string Encrypt(string text) {
        // The prefix is 16 ASCII bytes, one whole block, which Decrypt strips. Example: "abc"
        // becomes 19 bytes, zero padding makes 32 (two blocks), and Base64 turns them into 44
        // characters.
        text = "1234567890123456" + text;

        RijndaelManaged rDel1 = new RijndaelManaged();

        rDel1.BlockSize = 128;
        rDel1.KeySize   = 256;
        rDel1.Padding   = PaddingMode.Zeros;
        rDel1.IV        = new byte[16];
        rDel1.Key       = key;

        ICryptoTransform cTransform = rDel1.CreateEncryptor();

        byte[] toEncryptArray   = UTF8Encoding.UTF8.GetBytes(text);

        byte[] resultArray      = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);


        return Convert.ToBase64String(resultArray);
    }

    public static string Decrypt(string t) { 
        RijndaelManaged rDel1 = new RijndaelManaged();

        rDel1.BlockSize = 128;
        rDel1.KeySize   = 256;
        rDel1.Padding   = PaddingMode.Zeros;
        rDel1.IV        = new byte[16];
        rDel1.Key       = key;

        ICryptoTransform cTransform = rDel1.CreateDecryptor();

        byte[] toCipher         = Convert.FromBase64CharArray(t.ToCharArray(), 0, t.Length);

        byte[] resultArray      = cTransform.TransformFinalBlock(toCipher, 0, toCipher.Length);
        byte[] res              = new byte[resultArray.Length - 16];

        Array.Copy(resultArray, 16, res, 0, resultArray.Length - 16);

        // The zero padding Encrypt added is not part of the text.
        return UTF8Encoding.UTF8.GetString(res).TrimEnd('\0');
    }
}
