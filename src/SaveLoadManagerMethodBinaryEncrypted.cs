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
        formatter.Serialize(stream, objectToSave);
        // Rewound so encryption reads the serialized bytes from the start.
        stream.Position = 0;

        Encrypt(stream, saveFile, Key);
        saveFile.Flush();
        stream.Close();
        saveFile.Close();
    }

    public System.Object Load(Type objectType, FileStream saveFile)
    {
        BinaryFormatter formatter = new BinaryFormatter();
        // Types are restricted as in the plain binary method.
        formatter.Binder = new SaveLoadTypeBinder(objectType);
        MemoryStream mStream = new MemoryStream();
        try
        {
            Decrypt(saveFile, mStream, Key);
        }
        catch (System.Security.Cryptography.CryptographicException e)
        {
            UnityEngine.Debug.LogError("[MMSaveLoadManager] Encryption key error: " + e.Message);
            return null;
        }
        // Rewound so deserialization reads the decrypted bytes from the start.
        mStream.Position = 0;
        System.Object returnValue = formatter.Deserialize(mStream);
        mStream.Close();
        saveFile.Close();
        return returnValue;
    }
}
