using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Binary serialization of [Serializable] objects to a file and back from its bytes.
/// </summary>
public class EasySerializer
{
    public static void SerializeObjectToFile(object obj, string path)
    {
        using (FileStream stream = File.Create(path)) new BinaryFormatter().Serialize(stream, obj);
    }

    public static object DeserializeObjectFromFile(byte[] bytes)
    {
        using (MemoryStream stream = new MemoryStream(bytes)) return new BinaryFormatter().Deserialize(stream);
    }
}
