/// <summary>
/// Kind of a board object, told by its id prefix (GameConst.GetType).
/// </summary>
public enum ObjectType
{
    eNone,
    eCandy,
    eCandyGroup,
    eMaterial,
    eMissionFatherMat,
    eProp,
    eMachine
}
