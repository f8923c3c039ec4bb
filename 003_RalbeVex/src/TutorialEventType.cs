/// <summary>
/// Events a running tutorial is told of.
/// </summary>
public enum TutorialEventType
{
    eFingerDown,
    eOnDownLetter,
    eStepsChange,
    eClickTarget,
    eGetACollection,
    eBubbleAdded,
    eClickShuffle,
    eAddBombEnergy,
    eAddBombOver,
    eClickBomb,
    eClickMagic,
    eAfterSelectMagic,
    eClickUniversal,
    eAfterSelectUniversal,
    eOnBecomeUniversal,
    eOnAndroidBackClick
}
