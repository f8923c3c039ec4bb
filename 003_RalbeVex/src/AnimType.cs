/// <summary>
/// Animation clips the game plays by name; the values run 0..n-1, one object pool each (ParticlesMngr).
/// </summary>
public enum AnimType
{
    Ani_Candy_wait,
    Ani_Container,
    Ani_Ovtopus_skill,
    Ani_Ovtopus_touch,
    Ani_Ovtopus_wait,
    Ani_combo_appear,
    Ani_freehint_01,
    Ani_freehint_02,
    Ani_freehint_03,
    Ani_score,
    Ani_snail_skill,
    Ani_snail_touch,
    Ani_snail_wait,
    Ani_text,
    collecting_fly
}
