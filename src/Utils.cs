/*
 * Returns a lowercase hex HMAC-MD5 of the UTF-8 message, keyed with the UTF-8 key.
 */
using UnityEngine;

public static class Utils {
    public static string ComputeHashSignature(string key, string message) {
        var encoding = new System.Text.UTF8Encoding();
        byte[] keyByte = encoding.GetBytes(key);
        byte[] messageBytes = encoding.GetBytes(message);

        var hmacmd5 = new xBrainLab.Security.Cryptography.HMACMD5(keyByte);
        byte[] hashMessage = hmacmd5.ComputeHash(messageBytes);

        // The 16-byte digest becomes 32 characters; for example, bytes AB 01 print as AB-01, which
        // becomes ab01.
        return System.BitConverter.ToString(hashMessage).Replace("-", string.Empty).ToLower();
    }
}
