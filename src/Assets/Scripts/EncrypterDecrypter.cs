/*
 * Turns strings into Base64 ciphertext and back with Rijndael, using one constant key, ECB mode
 * and PKCS7 padding in both static methods, so Decrypt reverses Encrypt's output.
 */
using UnityEngine;
using System.Text;
using System.Security.Cryptography;

public class EncrypterDecrypter : MonoBehaviour {

	private const string KEY = "REPLACE_WITH_YOUR_32_BYTE_KEY_00";

    public static string Encrypt(string toEncrypt)
    {
        // Rijndael accepts only 16, 24 or 32 byte keys, so the Key setter rejects a KEY whose
        // UTF-8 length differs.
        byte[] keyArray = Encoding.UTF8.GetBytes(KEY);
        byte[] toEncryptArray = Encoding.UTF8.GetBytes(toEncrypt);

        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Key = keyArray;
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;

        ICryptoTransform cTransform = rDel.CreateEncryptor();
        // PKCS7 pads to whole 16-byte blocks: 5 input bytes give 16 output bytes, and an empty
        // string still gives one block.
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        return System.Convert.ToBase64String(resultArray, 0, resultArray.Length);
    }

    public static string Decrypt(string toDecrypt)
    {
        byte[] keyArray = Encoding.UTF8.GetBytes(KEY);
        // Text that is not valid Base64 makes this throw a FormatException.
        byte[] toDecryptArray = System.Convert.FromBase64String(toDecrypt);

        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Key = keyArray;
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;

        ICryptoTransform cTransform = rDel.CreateDecryptor();
        // A different key or altered ciphertext usually fails the padding check here and throws a
        // CryptographicException.
        byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
        return Encoding.UTF8.GetString(resultArray);
    }

}
