/*
 * Saves and loads objects with BinaryFormatter. Loading resolves types through SaveLoadTypeBinder,
 * which accepts only core library types and types from the requested type's assembly.
 */
using System;
using System.IO;
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Save and Load both close the stream passed in, even when they throw, so the caller must not
/// reuse it.
/// </summary>
public class SaveLoadManagerMethodBinary : ISaveLoadManagerMethod
{
    public void Save(System.Object objectToSave, FileStream saveFile)
    {
        // first let's serialize and save our object
        BinaryFormatter formatter = new BinaryFormatter();
        try
        {
            formatter.Serialize(saveFile, objectToSave);
        }
        finally
        {
            saveFile.Close();
        }
    }

    public System.Object Load(Type objectType, FileStream saveFile)
    {
        BinaryFormatter formatter = new BinaryFormatter();
        // Every type named in the stream, not only the root object's, goes through this binder.
        formatter.Binder = new SaveLoadTypeBinder(objectType);
        try
        {
            return formatter.Deserialize(saveFile);
        }
        finally
        {
            saveFile.Close();
        }
    }
}

/// <summary>
/// 只允许反序列化存档类型所在程序集与核心库中的类型
/// </summary>
internal sealed class SaveLoadTypeBinder : SerializationBinder
{
    private readonly Type expectedType;

    public SaveLoadTypeBinder(Type expectedType)
    {
        this.expectedType = expectedType;
    }

    public override Type BindToType(string assemblyName, string typeName)
    {
        // Resolves the assembly-qualified name without throwing; a name that cannot be resolved is
        // refused here.
        Type type = Type.GetType(typeName + ", " + assemblyName, false);
        if (type == null)
            throw new SerializationException("Unknown type: " + typeName);
        // Delegates and the delegate serialization holder are refused before the assembly test, so
        // they are blocked even inside an allowed assembly.
        if (typeof(Delegate).IsAssignableFrom(type) || type.FullName.StartsWith("System.DelegateSerializationHolder"))
            throw new SerializationException("Type not allowed: " + typeName);
        // With expectedType null, only types from the assembly of object pass.
        if (type.Assembly == typeof(object).Assembly || (expectedType != null && type.Assembly == expectedType.Assembly))
            return type;
        throw new SerializationException("Type not allowed: " + typeName);
    }
}
