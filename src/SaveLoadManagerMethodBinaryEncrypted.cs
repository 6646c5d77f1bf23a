/*
 * Binary save format passed through the inherited Encrypt and Decrypt with Key. Save serializes
 * into memory and encrypts that into the file. Load decrypts the whole file into memory, then
 * deserializes through SaveLoadTypeBinder; both close the FileStream.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class SaveLoadManagerMethodBinaryEncrypted : SaveLoadManagerEncrypter, ISaveLoadManagerMethod
{
    public void Save(System.Object objectToSave, FileStream saveFile)
    {
        // first let's serialize and save our object
        BinaryFormatter formatter = new BinaryFormatter();
        MemoryStream stream = new MemoryStream();
        try
        {
            formatter.Serialize(stream, objectToSave);
            // Rewinds so Encrypt reads the serialized bytes from the start.
            stream.Position = 0;

            Encrypt(stream, saveFile, Key);
            saveFile.Flush();
        }
        finally
        {
            stream.Close();
            saveFile.Close();
        }
    }

    public System.Object Load(Type objectType, FileStream saveFile)
    {
        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Binder = new SaveLoadTypeBinder(objectType);
        MemoryStream mStream = new MemoryStream();
        try
        {
            Decrypt(saveFile, mStream, Key);
        }
        catch (System.Security.Cryptography.CryptographicException e)
        {
            // A CryptographicException from Decrypt is logged and gives null; other exceptions
            // propagate.
            UnityEngine.Debug.LogError("[MMSaveLoadManager] Encryption key error: " + e.Message);
            return null;
        }
        finally
        {
            // Closed here too when the key is wrong; the decrypted bytes are all in mStream.
            saveFile.Close();
        }
        // Rewinds so deserialization starts at the first decrypted byte.
        mStream.Position = 0;
        System.Object returnValue = formatter.Deserialize(mStream);
        mStream.Close();
        return returnValue;
    }
}
