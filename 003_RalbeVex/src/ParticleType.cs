/// <summary>
/// Particle effects; each name is the name of its prefab under Effects/FX/.
/// </summary>
public enum ParticleType
{
    fx_Bomb_appear,
    fx_Bomb_blast,
    fx_Bubble,
    fx_Bubble_appear,
    fx_Chain_hit,
    fx_Delete_Candy_blue,
    fx_Delete_Candy_common,
    fx_Delete_Candy_green,
    fx_Delete_Candy_gules,
    fx_Delete_Candy_hit,
    fx_Delete_Candy_violet,
    fx_Delete_Candy_yellow,
    fx_MagicWand_hit,
    fx_MagicWand_trail,
    fx_collect,
    fx_collect_hit,
    fx_collection_hit_02,
    fx_doughnut_hit,
    fx_moves_add,
    fx_moves_hit,
    fx_moves_trail,
    fx_score,
    fx_shuffle,
    fx_skill_hit,
    fx_star_add,
    fx_universal_hit,
    fx_universal_trail
}
