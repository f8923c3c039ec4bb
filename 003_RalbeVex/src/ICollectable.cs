/// <summary>
/// A board tile whose candy or material is collected when it is hit.
/// </summary>
public interface ICollectable
{
}
