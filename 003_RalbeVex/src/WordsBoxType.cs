/// <summary>
/// Word box libraries by box length.
/// </summary>
public enum WordsBoxType
{
    eL4_LIB,
    eL5_LIB,
    eL6_LIB
}
