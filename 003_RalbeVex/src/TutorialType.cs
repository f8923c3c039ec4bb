/// <summary>
/// Tutorials shown outside a level; each name is the tutorial prefab's name and its seen flag.
/// </summary>
public enum TutorialType
{
    None,
    WelcomeTutorial,
    StarChestTutorial,
    StarChestOpenTutorial,
    TapCastleTutorial,
    CastleMapTutorial,
    LevelPlayTutorial,
    SlotMachineTutorial
}
