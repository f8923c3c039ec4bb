using UnityEngine;

/// <summary>
/// Base for level machines. Each registers itself with MachineManager on init and counts the steps
/// taken since then.
/// </summary>
public class MachineCoverage : CoverageObjects {

    public MachineType machineTpe;
    public int stepsSinceBorn;
    // used to control to node on machine if tha node is on other virtual machines;
    public bool allowTouch = false;

    // time of used in executing an action in evaluate processor
    public float actionUsedTime = 0f;

    public MachineCoverage() { }

    public override void OnInit()
    {
        base.OnInit();
        // MachineManager.instance must already be set, and the same machine must not be
        // initialised twice, because the dictionary Add throws on a duplicate key.
        MachineManager.AddMachine(this);
        stepsSinceBorn = 0;
        Add(OnTouchMe, P_EventType.OnDown);
    }

    public virtual void DoStepsChangeWork()
    {
        stepsSinceBorn++;
    }
    public virtual void DoVirtualMachineCheck(ToBeWipedBtnBehaviour target)
    { }

    public virtual void OnMyWorkerDead(SimpleMchine target)
    { }

    protected virtual void OnTouchMe()
    { }

    protected virtual void CheckOtherMachines()
    { }

}
