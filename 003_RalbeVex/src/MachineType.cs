/// <summary>
/// Kind of a level machine.
/// </summary>
public enum MachineType
{
    virtual_BubbleVer2
}
