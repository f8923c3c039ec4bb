using UnityEngine;

/// <summary>
/// A closed box over a tile. A hit on the tile, or a chain breaking on the same tile, opens it:
/// it stops covering the tile and is hidden. Tag "0" places it already open.
/// </summary>
public class SwitchBox : MachineCoverage
{
    public override void CheckValidByTag(string tag)
    {
        base.CheckValidByTag(tag);
        IsValid = tag != "0";
        gameObject.SetActive(IsValid);
    }

    public override void OnTriggered()
    {
        base.OnTriggered();
        if (!IsValid)
        {
            return;
        }
        IsValid = false;
        if (!BattleScreen.instance.lastContext.lastSwitchBoxEffectPlayed)
        {
            AudioHelper.PlaySound(BattleScreen.instance.viewName + "/" + OtherSound.box_open.ToString());
            BattleScreen.instance.lastContext.lastSwitchBoxEffectPlayed = true;
        }
        gameObject.SetActive(false);
    }
}
