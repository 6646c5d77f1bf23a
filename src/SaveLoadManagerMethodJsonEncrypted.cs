/*
 * JSON from JsonUtility, passed through the inherited Encrypt and Decrypt with Key. Both
 * directions go through a MemoryStream, so the text is encrypted before it reaches the file.
 */
using System;
using System.IO;
using UnityEngine;

public class SaveLoadManagerMethodJsonEncrypted : SaveLoadManagerEncrypter, ISaveLoadManagerMethod
{
    public void Save(System.Object objectToSave, FileStream saveFile)
    {
        string result = JsonUtility.ToJson(objectToSave);
        using (MemoryStream mStream = new MemoryStream())
        {
            using (StreamWriter stream = new StreamWriter(mStream))
            {
                stream.Write(result);
                // Flush moves the writer's buffered text into mStream before the rewind; without
                // it, Encrypt could see less than the whole JSON.
                stream.Flush();
                mStream.Position = 0;
                Encrypt(mStream, saveFile, Key);
            }
        }
        saveFile.Close();
    }

    public System.Object Load(Type objectType, FileStream saveFile)
    {
        using (MemoryStream mStream = new MemoryStream())
        {
            // The reader wraps mStream before Decrypt fills it, so the rewind below lets it read
            // from the first decrypted byte.
            using (StreamReader stream = new StreamReader(mStream))
            {
                try
                {
                    Decrypt(saveFile, mStream, Key);
                }
                catch (System.Security.Cryptography.CryptographicException e)
                {
                    // On a key error this returns null, and the using blocks still dispose the
                    // reader and mStream.
                    Debug.LogError("[MMSaveLoadManager] Encryption key error: " + e.Message);
                    return null;
                }
                finally
                {
                    // Closed here too when the key is wrong; the decrypted text is all in mStream.
                    saveFile.Close();
                }
                mStream.Position = 0;
                return JsonUtility.FromJson(stream.ReadToEnd(), objectType);
            }
        }
    }
}
