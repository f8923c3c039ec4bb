/*
 * Places bubble covers, which are SimpleMchine instances, on cells whose collection object, or a
 * related cell's one, is a current collection target. DoVirtualMachineCheck decides which cells
 * qualify, either for one given cell or, with a null target, for every letter cell. Its
 * per-position counter in tags gives a cell a bubble only on every other qualifying check.
 * DoGenerateBubble plays the skill and, after a delay, calls PutSimpleMachineOn to build and
 * attach the cover. allowTouch is shared by the skill and the touch reaction, and OnMyWorkerDead
 * answers a SimpleMchine reported dead with a burst and a sound.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 覆盖物 泡泡机 Ver2
/// </summary>
public class BubbleMachineVer2 : MachineCoverage
{
    /// <summary>
    /// Check counter per cell position string, created on the first match. An odd count means the
    /// last check generated a bubble and the next one will not.
    /// </summary>
    public Dictionary<string , int> tags;
    public Animation anim;
    
    public GameObject bubbleEffect;
    public GameObject bubbleEffectTouch;
    /// <summary>
    /// Lowered by one for each worker reported dead.
    /// </summary>
    public int currentBubbleNum = 0;

    public override void DoVirtualMachineCheck(ToBeWipedBtnBehaviour target)
    {
        base.DoVirtualMachineCheck(target);
        ToBeWipedBtnBehaviour currTarget = target;
        if (currTarget != null)
        {
            // A cell qualifies if its own collection object is being collected. Failing that, it
            // qualifies if any cell listed in relativeMatsPos holds one; those entries are used as
            // keys into cellButtons.
            bool matchSituation = false;
            if (BattleScreen.instance.IsCollectionObject(currTarget.collectionObject.name))
                matchSituation = true;
            if (!matchSituation && currTarget.relativeMatsPos != null && currTarget.relativeMatsPos.Count > 0)
            {
                for (int i = 0; i < currTarget.relativeMatsPos.Count; i++)
                {
                    if (BattleScreen.instance.IsCollectionObject(BattleScreen.instance.cellLayout.cellButtons[currTarget.relativeMatsPos[i]].collectionObject.name))
                    {
                        matchSituation = true;
                        break;
                    }
                }
            }
            // Cells already holding an ID_SIMPLE_MACHINE protection are skipped.
            if (matchSituation && !currTarget.HasProtectionType(SimpleMchine.ID_SIMPLE_MACHINE))
            {
                if(tags == null)
                    tags = new Dictionary<string, int>();
                // A bubble is made on a first or even-count visit. For example, checks 1, 2 and 3
                // on the same position generate, skip and generate, leaving the count at 3.
                if (!tags.ContainsKey(currTarget.position) || (tags.ContainsKey(currTarget.position) && tags[currTarget.position] % 2 == 0))
                {
                    DoGenerateBubble(currTarget.position, SimpleMchine.ID_SIMPLE_MACHINE, SimpleMchine.ID_BUBBLE_VER2, MachineType.virtual_BubbleVer2, this);
                    if (!tags.ContainsKey(currTarget.position))
                    {
                        tags.Add(currTarget.position, 1);
                    }
                    else
                    {
                        tags[currTarget.position] ++;
                    }
                }
                else if (tags.ContainsKey(currTarget.position))
                {
                    // Odd count: no bubble this time, but the count still advances so the next
                    // check generates.
                    tags[currTarget.position] ++;
                }
            }
        }
        else
        {
            // Without a target, every letter cell is tested the same way. Several bubbles may then
            // be scheduled at once, each through its own DoGenerateBubble timeline.
            for (int i = 0; i < BattleScreen.instance.letterBtnBehaviours.Count; i++)
            {
                currTarget = BattleScreen.instance.letterBtnBehaviours[i];
                bool matchSituation = false;
                if (BattleScreen.instance.IsCollectionObject(currTarget.collectionObject.name))
                    matchSituation = true;
                if (!matchSituation && currTarget.relativeMatsPos != null && currTarget.relativeMatsPos.Count > 0)
                {
                    for (int j = 0; j < currTarget.relativeMatsPos.Count; j++)
                    {
                        if (BattleScreen.instance.IsCollectionObject(BattleScreen.instance.cellLayout.cellButtons[currTarget.relativeMatsPos[j]].collectionObject.name))
                        {
                            matchSituation = true;
                            break;
                        }
                    }
                }
                // Here cells already holding an ID_BUBBLE_VER2 protection are skipped.
                if (matchSituation && !currTarget.HasProtectionType(SimpleMchine.ID_BUBBLE_VER2))
                {
                    if (tags == null)
                        tags = new Dictionary<string, int>();
                    if (!tags.ContainsKey(currTarget.position) || (tags.ContainsKey(currTarget.position) && tags[currTarget.position] % 2 == 0))
                    {
                        DoGenerateBubble(currTarget.position, SimpleMchine.ID_SIMPLE_MACHINE, SimpleMchine.ID_BUBBLE_VER2, MachineType.virtual_BubbleVer2, this);
                        if (!tags.ContainsKey(currTarget.position))
                        {
                            tags.Add(currTarget.position, 1);
                        }
                        else
                        {
                            tags[currTarget.position]++;
                        }
                    }
                    else if (tags.ContainsKey(currTarget.position))
                    {
                        tags[currTarget.position]++;
                    }
                }
            }
        }
    }

    public void PutSimpleMachineOn(string pos, string id, string spriteID, MachineType type, MachineCoverage owner)
    {
        // id selects the prefab from MachineManager.machinePrefabs; an unknown id throws from the
        // dictionary lookup.
        GameObject go = Instantiate(MachineManager.instance.machinePrefabs[id]);
        // Keeps the first id.Length characters, which drops the suffix Unity appends to
        // instantiated copies when the prefab name begins with id.
        go.name = go.name.Substring(0, id.Length);
        SimpleMchine cover = go.GetComponent<SimpleMchine>();
        cover.creator = owner;
        cover.owner = cellLayout.cellButtons[pos];
        cover.cellLayout = cellLayout;
        cover.CheckValidByTag(tag);
        cover.machineTpe = type;
        cover.id = id;
        cover.IsValid = true;
        cellLayout.cellButtons[pos].GuestComeIn(cover);
        cover.img.sprite = SpriteDataMngr.Instance.allSprites[spriteID];
        cover.img.SetNativeSize();
        // Pop-in: the scale goes from 0 to 1.1 over 0.3 s, then settles to 1 over 0.1 s. Meanwhile
        // the image alpha is snapped to 0 and faded to 1 over the same 0.3 s.
        cover.transform.localScale = Vector3.zero;
        cover.transform.DOScale(1.1f, 0.3f).OnComplete(()=>{
            cover.transform.DOScale(1f, 0.1f);
        });
        cover.img.DOFade(0f, 0f);
        cover.img.DOFade(1, 0.3f);
    }

    public void DoGenerateBubble(string pos, string id, string spriteID, MachineType type, MachineCoverage owner)
    {
        // Timeline from this call: at 0 s the skill animation, effect and input lock; at 0.3 s the
        // sound; at 0.6 s the cover is placed and the particle plays; at 3 s the effect is hidden.
        // At actionUsedTime + 0.1 s touch is re-enabled and eBubbleAdded is sent to any tutorial.
        // The caller raises the tags counter at once, before the cover exists.
        allowTouch = false;
        BattleScreen.instance.SetDisable(actionUsedTime);
        anim.CrossFade(AnimType.Ani_Ovtopus_skill.ToString());
        GameUtils.WaitForSecondsDo(0.3f, () => {
            AudioHelper.PlaySound(BattleScreen.instance.viewName + "/" + OtherSound.octopus_skill.ToString());
        });
        bubbleEffect.gameObject.SetActive(true);
        GameUtils.WaitForSecondsDo(0.6f, () => {
            PutSimpleMachineOn(pos, id, spriteID, type, owner);
            anim.CrossFade(AnimType.Ani_Ovtopus_wait.ToString());
            ParticlesMngr.instance.PlayParticleAt(cellLayout.cellButtons[pos].transform.position, ParticleType.fx_Bubble_appear, 2);
        });
        GameUtils.WaitForSecondsDo(3f, () => { 
            bubbleEffect.gameObject.SetActive(false);
        });
        GameUtils.WaitForSecondsDo(actionUsedTime + 0.1f, () => {
            allowTouch = true;
            if (BattleScreen.instance.CurrentTutorial != null)
            {
                BattleScreen.instance.CurrentTutorial.CheckTutialEvent(TutorialEventType.eBubbleAdded);
            }
        });
    }

    protected override void OnTouchMe()
    {
        base.OnTouchMe();
        // Touches during the skill or an earlier touch reaction are ignored; each accepted touch
        // locks input for 3 s.
        if (!allowTouch)
        {
            return;
        }
        allowTouch = false;
        bubbleEffectTouch.gameObject.SetActive(true);
        anim.CrossFade(AnimType.Ani_Ovtopus_touch.ToString());
        AudioHelper.PlaySound(BattleScreen.instance.viewName + "/" + OtherSound.octopus_touch.ToString());
        GameUtils.WaitForSecondsDo(3f, () => {
            bubbleEffectTouch.gameObject.SetActive(false);
            anim.CrossFade(AnimType.Ani_Ovtopus_wait.ToString());
            allowTouch = true;
        });
    }

    public override void OnMyWorkerDead(SimpleMchine target)
    {
        base.OnMyWorkerDead(target);
        // The burst plays at the dead worker's position, not at this machine's.
        currentBubbleNum--;
        ParticlesMngr.instance.PlayParticleAt(target.transform.position, ParticleType.fx_Bubble, 1f);
        AudioHelper.PlaySound(BattleScreen.instance.viewName + "/" + OtherSound.bubble_explode.ToString());
    }
}
