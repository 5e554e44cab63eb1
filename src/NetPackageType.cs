/// <summary>
/// Framing of a socket's packages. BaseHead: a 2-byte big-endian length of what follows.
/// </summary>
public enum NetPackageType
{
    BaseHead,
}
