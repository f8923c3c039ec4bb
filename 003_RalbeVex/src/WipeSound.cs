/// <summary>
/// Swipe sounds, one per count of pressed letters (value = count - 1), played by name.
/// </summary>
public enum WipeSound
{
    wipe_1,
    wipe_2,
    wipe_3,
    wipe_4,
    wipe_5,
    wipe_6
}
