/*
 * Checks TTEncrypter's hash and RC2 helpers and TTAssetVersion's JSON round trip in a temp folder
 * from Env.Fresh. MD5Encrypt is expected to give upper-case hex and the file hash lower-case hex
 * for the same text. The version is written with Save and read back from the raw file bytes
 * through FromBytes.
 */
using System.IO;
using Xunit;

public class EncrypterTests
{
    // MD5 of a string and a file, RC2 round trip, TTJsonObject to JSON, file and back.
    [Fact]
    public void Md5Rc2AndJsonObjectRoundTrip()
    {
        string root = Env.Fresh();
        Assert.Equal("900150983CD24FB0D6963F7D28E17F72", TTEncrypter.MD5Encrypt("abc"));
        File.WriteAllText(root + "/f.txt", "abc");
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", TTEncrypter.GetMD5HashFromFile(root + "/f.txt"));
        string secret = TTEncrypter.EncryptRC2("book 78");
        Assert.NotEqual("book 78", secret);
        Assert.Equal("book 78", TTEncrypter.DecryptRC2(secret));

        var version = new TTAssetVersion { platform = "Android", app = 1.5, asset = 7, url = "http://x" };
        Assert.Contains("\"asset\": 7", version.ToJson());
        version.Save(root + "/v.json");
        var back = new TTAssetVersion();
        back.FromBytes(File.ReadAllBytes(root + "/v.json"));
        Assert.Equal(7, back.asset);
        Assert.Equal(1.5, back.app);
        Assert.Equal("http://x", back.url);
    }
}
