/// <summary>
/// The two chests on the home screen.
/// </summary>
public enum ChestType
{
    LevelChest,
    StarChest
}
