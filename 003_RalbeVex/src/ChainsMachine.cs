/*
 * A cover that stays valid while chains remain and loses one chain per trigger. The ActiveCount
 * setter keeps the chains objects in step with the count and makes the cover invalid when the
 * count reaches zero. CheckValidByTag sets the starting count from a numeric tag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChainsMachine : MachineCoverage
{
    public List<GameObject> chains;

    /// <summary>
    /// Starts at 3 unless a numeric tag sets it.
    /// </summary>
    private int activeCount = 3;
    public int ActiveCount
    {
        get { return activeCount; }
        set
        {
            if (activeCount != value)
            {
                activeCount = value;
                if (activeCount <= 0)
                {
                    IsValid = false;
                }
                UpdateActiveState();
            }

        }
    }

    void UpdateActiveState()
    {
        for (int i = 0; i < chains.Count; i++)
        {
            if (i < activeCount)
            {
                chains[i].SetActive(true);
            }
            else
            {
                chains[i].SetActive(false);
            }
        }
    }

    public override void CheckValidByTag(string tag)
    {
        base.CheckValidByTag(tag);
        int value;
        if (int.TryParse(tag, out value))
        {
            // A tag of 2 gives two chains, so the second trigger makes the cover invalid; a
            // non-numeric tag changes nothing.
            if (value <= 0)
            {
                IsValid = false;
            }
            else
            {
                ActiveCount = value;
                IsValid = true;
            }
        }
    }

    public override void OnTriggered()
    {
        base.OnTriggered();
        if (activeCount <= 0)
        {
            IsValid = false;
            return;
        }
        ActiveCount--;
        var particleName = ParticleType.fx_Chain_hit;
        ParticlesMngr.instance.PlayParticleAt(transform.position, particleName, 1f);
        // The chain sound is skipped when the last context already marks it as played.
        if (!BattleScreen.instance.lastContext.lastChainSoundEffectPlayed)
        {
            AudioHelper.PlaySound(BattleScreen.instance.viewName + "/" + OtherSound.chain_break.ToString());
        }
        // A second later every SwitchBox on the same cell is triggered too.
        GameUtils.WaitForSecondsDo(1f, () => {
        CheckOtherMachines();    
        });
    }
    
    protected override void CheckOtherMachines()
    {
        base.CheckOtherMachines();
        foreach (var item in MachineManager.instance.allLevelMachines)
        {
            if (item.Key is SwitchBox && item.Key.owner.position == owner.position)
                item.Key.OnTriggered();
        }
    }
}
