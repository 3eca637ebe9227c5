/*
 * Encrypts UTF-8 strings to Base64 text and back with Rijndael in CBC mode with PKCS7 padding.
 * Both methods use the same static key and IV strings, so text from EncryptRJ256 can only be read
 * back by DecryptRJ256 with identical settings.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

class AESEncryptUtil
{
    /// <summary>
    /// The UTF-8 bytes of this string are passed as the cipher key by both methods, next to a
    /// KeySize of 256 bits, which is 32 bytes.
    /// </summary>
    private static string sKy = "YOUR_32_CHARACTER_AES_KEY_HERE__";
    /// <summary>
    /// The UTF-8 bytes of this string are the IV, and their count also sets the block size.
    /// </summary>
    private static string sIV = "YOUR_16CHAR_IV__";

    public static string EncryptRJ256(string prm_text_to_encrypt)
    {
        string sToEncrypt = prm_text_to_encrypt;

        RijndaelManaged rj256 = new RijndaelManaged();

        rj256.Padding = PaddingMode.PKCS7;
        rj256.Mode = CipherMode.CBC;   // CBC post
        rj256.KeySize = 256;

        // A 16-byte IV gives 16 * 8 = 128 bits. The IV length therefore decides the block size,
        // which must be one Rijndael accepts.
        int sIVBit = Encoding.UTF8.GetBytes(sIV).Length*8;
        rj256.BlockSize = sIVBit;

        byte[] encrypted;
        byte[] toEncryptedArray = new byte[0];
        byte[] IVArray = new byte[0];

        toEncryptedArray = Encoding.UTF8.GetBytes(sKy);
        IVArray = Encoding.UTF8.GetBytes(sIV);

        ICryptoTransform encryptor = rj256.CreateEncryptor(toEncryptedArray, IVArray);

        MemoryStream msEncrypt = new MemoryStream();
        CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);

        byte[] fromEncrypt = Encoding.UTF8.GetBytes(sToEncrypt);

        csEncrypt.Write(fromEncrypt, 0, fromEncrypt.Length);
        // This writes the final PKCS7-padded block into msEncrypt. Without it, the ciphertext
        // would lack its last block.
        csEncrypt.FlushFinalBlock();

        encrypted = msEncrypt.ToArray();

        return (System.Convert.ToBase64String(encrypted));

    }

    public static string DecryptRJ256(string prm_text_to_decrypt)
    {
        string sEncrypted = prm_text_to_decrypt;

        RijndaelManaged rj256 = new RijndaelManaged();

        rj256.Padding = PaddingMode.PKCS7;
        rj256.Mode = CipherMode.CBC;  // CBC post
        rj256.KeySize = 256;

        int sIVBit = Encoding.UTF8.GetBytes(sIV).Length * 8;
        rj256.BlockSize = sIVBit;

        byte[] toEncryptArray = new byte[0];
        byte[] IVArray = new byte[0];

        toEncryptArray = Encoding.UTF8.GetBytes(sKy);
        IVArray = Encoding.UTF8.GetBytes(sIV);

        ICryptoTransform decryptor = rj256.CreateDecryptor(toEncryptArray, IVArray);

        byte[] encryptedData = System.Convert.FromBase64String(sEncrypted);
        // The ciphertext is never shorter than the plaintext, because padding only adds bytes, so
        // a buffer of this length can hold the result.
        byte[] writeData = new byte[encryptedData.Length];

        MemoryStream msDecrypt = new MemoryStream(encryptedData);
        CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read);

        csDecrypt.Read(writeData, 0, writeData.Length);

        // Unused bytes at the end of writeData stay zero and are trimmed here. For example, a
        // 5-byte text decrypted from one 16-byte block leaves 11 zero bytes.
        return Encoding.UTF8.GetString(writeData).TrimEnd('\0');
    }

}
