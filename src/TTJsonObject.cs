/*
 * Base for data classes that serialize their fields with Unity's JsonUtility, to JSON text, UTF-8
 * bytes or a file. Loading overwrites the existing instance, and the binary stream methods are
 * empty hooks for subclasses.
 */
using UnityEngine;
using System.Text;
using System.IO;

[System.Serializable]
public class TTJsonObject  {

    public TTJsonObject() { }
    public string ToJson(bool cool = true)
    {
        return JsonUtility.ToJson(this, cool);
    }
    
    public byte[] ToBytes()
    {
        string str = ToJson(true);
        return Encoding.UTF8.GetBytes(str);
    }

    public void FromBytes(byte[] input)
    {

        FromJson(Encoding.UTF8.GetString(input));


    }

    public void FromJson( string json)
    {
        // Fields missing from the JSON keep their current values.
        JsonUtility.FromJsonOverwrite(json, this);
    }

    public void Save(string path, bool cooljson = true)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }
        File.WriteAllText(path, ToJson(cooljson));
    }

    public virtual void FromStream(BinaryReader br)
    {
        
    }
    public virtual void ToStream(BinaryWriter bw)
    {
        
    }
    
}
