/*
 * Two serializable data holders: one for an entry's name, CRC, size and dependencies, and one for
 * platform, numeric and URL fields.
 */
using System;

[Serializable]
public class TTAssetAB
{
  public string ab;
  public uint crc;
  public uint size;
  public string[] dep;
  /// <summary>
  /// Stays true unless set afterward, because neither constructor assigns it.
  /// </summary>
  public bool stream = true;

  public TTAssetAB()
  {

  }

  public TTAssetAB(string _ab, uint _crc, uint _size, string[] _dep)
  {
    ab = _ab;
    crc = _crc;
    size = _size;
    dep = _dep;
  }

}

[Serializable]
public class TTAssetVersion : TTJsonObject
{
  public string platform;
  public double app;
  public int asset;
  public string url;
  public string appurl;
  public double review;

  public TTAssetVersion()
  {

  }


}
