using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// DES encryption of save data, as Base64 text. The key is the first eight bytes of the given key;
/// an empty key stands for the key the save files are written with, which is how the callers
/// decrypt what they encrypted.
/// </summary>
public static class StringEncryption
{
    private const string SaveFileKey = "YOUR_KEY";

    private static DES CreateDes(string key)
    {
        var bytes = new byte[8];
        var keyBytes = Encoding.UTF8.GetBytes(string.IsNullOrEmpty(key) ? SaveFileKey : key);
        Array.Copy(keyBytes, bytes, Math.Min(8, keyBytes.Length));
        var des = DES.Create();
        des.Key = bytes;
        des.IV = bytes;
        return des;
    }

    public static string EncryptDES(string text, string key)
    {
        using (var des = CreateDes(key))
        using (var encryptor = des.CreateEncryptor())
        {
            var input = Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(encryptor.TransformFinalBlock(input, 0, input.Length));
        }
    }

    public static string DecryptDES(string text, string key)
    {
        using (var des = CreateDes(key))
        using (var decryptor = des.CreateDecryptor())
        {
            var input = Convert.FromBase64String(text);
            return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(input, 0, input.Length));
        }
    }
}
