/// <summary>
/// A board tile that boosters and machines can act on.
/// </summary>
public interface IPropAndMachineTarget
{
}
