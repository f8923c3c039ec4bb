/// <summary>
/// State of a level in the archive, stored by name.
/// </summary>
public enum ArvhiveLevelState
{
    eActived
}
