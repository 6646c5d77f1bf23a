/*
 * Plain JSON format using JsonUtility: Save writes the text to the file, and Load reads it back as
 * UTF-8 into an instance of objectType. Both close the FileStream and log to the console.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class SaveLoadManagerMethodJson : ISaveLoadManagerMethod
{
    public void Save(object objectToSave, FileStream saveFile)
    {
        // 将该对象序列化为 Json 文件
        string result = JsonUtility.ToJson(objectToSave);

        // 写入并保存
        StreamWriter stream = new StreamWriter(saveFile);
        stream.Write(result);
        stream.Close();
        saveFile.Close();
        Debug.Log(objectToSave.GetType());
    }

    public object Load(Type objectType, FileStream saveFile)
    {
        StreamReader sr = new StreamReader(saveFile, Encoding.UTF8);
        try
        {
            string ret = sr.ReadToEnd();
            Debug.Log(ret);
            return JsonUtility.FromJson(ret, objectType);
        }
        finally
        {
            sr.Close();
            saveFile.Close();
        }
    }
}
