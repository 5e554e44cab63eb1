using System.IO;

/// <summary>
/// CRC-32 (IEEE 802.3, the zip/PNG checksum) of a file.
/// </summary>
public class Crc32
{
    static readonly uint[] table = MakeTable();

    static uint[] MakeTable()
    {
        uint[] t = new uint[256];
        for (uint i = 0; i < 256; i++)
        {
            uint c = i;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            t[i] = c;
        }
        return t;
    }

    public static uint GetFileCRC32(string path)
    {
        uint crc = 0xFFFFFFFFu;
        byte[] buffer = new byte[65536];
        using (FileStream stream = File.OpenRead(path))
            for (int n; (n = stream.Read(buffer, 0, buffer.Length)) > 0;)
                for (int i = 0; i < n; i++) crc = table[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
        return ~crc;
    }
}
