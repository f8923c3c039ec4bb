/// <summary>
/// Items whose counts the archive keeps, each stored under its name.
/// </summary>
public enum ArchiveItemType
{
}
