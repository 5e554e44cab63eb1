using System;
using System.IO;

/// <summary>
/// CRC-32 (IEEE 802.3, the zip/PNG checksum) of a file, through SharpZipLib's checksum.
/// </summary>
public class Crc32
{
    public static uint GetFileCRC32(string path)
    {
        var crc = new ICSharpCode.SharpZipLib.Checksum.Crc32();
        byte[] buffer = new byte[65536];
        using (FileStream stream = File.OpenRead(path))
            for (int n; (n = stream.Read(buffer, 0, buffer.Length)) > 0;)
                crc.Update(new ArraySegment<byte>(buffer, 0, n));
        return (uint)crc.Value;
    }
}
