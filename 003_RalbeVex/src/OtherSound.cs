/// <summary>
/// Battle sounds, each played by name from the "BattleScreen/" sounds.
/// </summary>
public enum OtherSound
{
    add_move,
    bomb_appear,
    bomb_blast,
    bomb_charge,
    bomb_num_jump,
    box_open,
    bubble_explode,
    candy_appear,
    candy_collected,
    candy_in,
    castle_build,
    chain_break,
    coin_fly,
    coin_rotate,
    donut_appear,
    five_six_comb,
    jump_level,
    left_move_fly,
    level_complete,
    magic_and_universal,
    octopus_skill,
    octopus_touch,
    shuffle,
    snail_skill,
    star_fly,
    universal_hit,
    win_level
}
