/*
 * Contract for a format that writes or reads one object through an open file stream.
 */
using System;
using System.IO;

/// <summary>
/// 存档方式
/// </summary>
public interface ISaveLoadManagerMethod
{
    void Save(object objectToSave, FileStream saveFile);
    object Load(Type objectType, FileStream saveFile);
}
