/*
 * Wraps one shared FullSerializer instance to turn objects into JSON strings and back. Serialize
 * converts a value of the given type to fsData, prints it compact or indented and, by default,
 * passes the text through StringEncryption.EncryptDES. The non-generic Deserialize decrypts first,
 * then parses and converts to the requested type, while the generic overload parses its input
 * directly as JSON.
 */
using UnityEngine;

public static class FullSerializerAPI
{
    private static readonly FullSerializer.fsSerializer _serializer = new FullSerializer.fsSerializer();

    public static string Serialize(System.Type type, object value, bool isPretty = false, bool isEncryption = true)
    {
        // Serialize to some data structure
        FullSerializer.fsData data;
        FullSerializer.fsResult fsStatus = _serializer.TrySerialize(type, value, out data);
        // Throws if serialization failed or produced warnings, so no partial output is returned.
        fsStatus.AssertSuccessWithoutWarnings();

        string finalResult;
        // The branches differ only in the printer; the encryption step is the same in both.
        if (isPretty)
        {
            finalResult = FullSerializer.fsJsonPrinter.PrettyJson(data);
            if (isEncryption)
            {
                finalResult = StringEncryption.EncryptDES(finalResult, "YOUR_KEY");
            }
            return finalResult;
        }
        else
        {
            finalResult = FullSerializer.fsJsonPrinter.CompressedJson(data);
            if (isEncryption)
            {
                finalResult = StringEncryption.EncryptDES(finalResult, "YOUR_KEY");
            }
            return finalResult;
        }
    }

    public static object Deserialize(System.Type type, string serializedState)
    {
        // deserialize
        serializedState = StringEncryption.DecryptDES(serializedState, "");
        // Parse expects plain JSON, so the decryption above must run first.
        FullSerializer.fsData data = FullSerializer.fsJsonParser.Parse(serializedState);

        object deserialized = null;
        // deserialized starts null, so FullSerializer creates the instance; failures or warnings
        // throw.
        _serializer.TryDeserialize(data, type, ref deserialized).AssertSuccessWithoutWarnings();

        return deserialized;
    }

    public static T Deserialize<T>(string jsonStr) where T : new()
    {
        FullSerializer.fsData data = FullSerializer.fsJsonParser.Parse(jsonStr);
        // Starts from a new T that TryDeserialize fills; no decryption happens here, so jsonStr
        // must already be plain JSON.
        T result = new T();
        _serializer.TryDeserialize<T>(data, ref result);
        return result;
    }
}
