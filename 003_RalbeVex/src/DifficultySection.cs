/// <summary>
/// Difficulty sections; section i is read from gameparams diff_section{i}, eNone matches none.
/// </summary>
public enum DifficultySection
{
    eNone,
    eSection1,
    eSection2,
    eSection3
}
