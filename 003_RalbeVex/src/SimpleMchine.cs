using UnityEngine;

/// <summary>
/// A cover that another machine puts on a tile (the bubble of BubbleMachineVer2). A hit on the
/// tile bursts it: it leaves the tile, tells its creator and is destroyed.
/// </summary>
public class SimpleMchine : CoverageObjects
{
    public const string ID_SIMPLE_MACHINE = GameConst.MACHN_SIMPLE;
    public const string ID_BUBBLE_VER2 = GameConst.VIRTUAL_MACHN_BUBBLE;

    public MachineCoverage creator;
    public MachineType machineTpe;

    public override void OnTriggered()
    {
        base.OnTriggered();
        if (!IsValid)
        {
            return;
        }
        IsValid = false;
        if (creator != null)
        {
            creator.OnMyWorkerDead(this);
        }
        Destroy(gameObject);
    }
}
