/// <summary>
/// Text table type named by TTLoadHelp's unused field.
/// </summary>
public class TTTextDictionary
{
}
