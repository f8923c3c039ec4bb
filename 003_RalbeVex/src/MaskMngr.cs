/*
 * Shows a dimming mask with chosen objects raised above it, optionally with a tutorial or hint
 * panel, and takes it down again. DoMask fades the mask in, raises the targets and runs a callback
 * once the fade ends. The panel variants use that callback to fade and scale their panel in, and
 * they record the panel for hiding. CancelDomask pulls the targets back and fades the panels and
 * the mask out. It then deactivates them unless a newer mask was shown. Clicks run onMaskClicked.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;


// if anything is clicked in common places just do cancle.
public class MaskMngr : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Holds every target ever raised, without duplicates. CancelDomask pulls back each one it
    /// holds.
    /// </summary>
    public List<Transform> allMasked;
    /// <summary>
    /// Holds the panels to fade out and deactivate on cancel. Each panel variant replaces it with a
    /// one-element list, and the delayed clean-up sets it to null.
    /// </summary>
    public List<GameObject> objectsShouldHideWhenCancel;

    // action after cancell tweens completed;
    private Action afterCancell;
    // when mask is clicked, if this field is assigned, it should do cancel and do this logic;
    private Action onMaskClicked;

    public Image image;

    /// <summary>
    /// The mask image fades to 0.9 alpha over 0.3 s and fades out over 0.5 s. Panels start at 0.85
    /// scale and grow to 1.
    /// </summary>
    public const float MASK_IN_TIME = 0.3f;
    public const float MASK_OUT_TIME = 0.5f;
    public const float MASK_MAX_ALPHA = 0.9f;
    public const float START_SCALE = 0.85f;

    public Transform magicTutorial;
    public Transform magicTutorialClone;

    public Transform universalTutorial;
    public Transform universalTutorialClone;

    public Transform unlockTutorial;

    public Transform menu;

    public Transform bombDisabled;

    public Transform donutHint;

    public TextMeshProUGUI unlockText;

    // Counts the masks shown, so that a cancel's delayed clean-up leaves alone a mask shown after it.
    private int shownCount;

    /// <summary>
    /// Must run before DoMask, which adds to allMasked.
    /// </summary>
    public void Init()
    {
        if(allMasked == null)
        {
            allMasked = new List<Transform>();
        }
    }

    /// <summary>
    /// The callback runs only when the 0.3 s image fade completes. Each target is raised under
    /// targetParent, or under this transform when targetParent is null.
    /// </summary>
    public void DoMask(Transform targetParent, Action callBack ,params Transform[] targets)
    {
        CanvasGroup canvasGroup = this.gameObject.GetAddComponent<CanvasGroup>();
        // A fade-out still running from a cancel stops, so it does not hide this mask.
        canvasGroup.DOKill();
        canvasGroup.alpha = 1f;
        shownCount++;
        this.gameObject.SetActive(true);
        // do fade
        image.DOFade(MASK_MAX_ALPHA, MASK_IN_TIME).OnComplete(()=>
        {
            if(callBack != null)
            {
                callBack();
            }
        });

        // The Contains check keeps allMasked free of duplicates when the same target is masked
        // again.
        for (int i = 0;i<targets.Length;i++)
        {
            if (!allMasked.Contains(targets[i]))
            {
                allMasked.Add(targets[i]);
            }
            RaiseUpLayerAffair.RaiseUpTo(targetParent == null ? transform : targetParent, targets[i]);
        }
    }

    /// <summary>
    /// Pulls back every raised target, fades the panels and the mask out, schedules the clean-up,
    /// and then runs afterCancell once.
    /// </summary>
    public void CancelDomask()
    {
        for (int i = 0; i < allMasked.Count; i++)
        {
            RaiseUpLayerAffair.PullBack(allMasked[i]);
        }

        if (objectsShouldHideWhenCancel != null)
        {
            for (int i = 0; i < objectsShouldHideWhenCancel.Count; i++)
            {
                CanvasGroup cg = objectsShouldHideWhenCancel[i].GetAddComponent<CanvasGroup>();
                cg.DOFade(0f, MASK_OUT_TIME);
            }
        }

        // This waits the same 0.5 s as the fades, then deactivates the panels. The image alpha is
        // reset to 0 so the next DoMask fades in from transparent. A mask shown within the wait
        // keeps its panels and image.
        int cancelledCount = shownCount;
        // Example: DoMask makes shownCount 1 and a cancel captures 1. If another DoMask makes it 2
        // within 0.5 s, this clean-up returns at once.
        GameUtils.WaitForSecondsDo(MASK_OUT_TIME, () => {
            if (cancelledCount != shownCount)
            {
                return;
            }
            if (objectsShouldHideWhenCancel != null)
            {
                // hide the objects
                for (int i = 0; i < objectsShouldHideWhenCancel.Count; i++)
                {
                    objectsShouldHideWhenCancel[i].SetActive(false);
                }
                objectsShouldHideWhenCancel = null;
            }
            
            //restore image;
            image.DOFade(0f, 0f);
        });

        // The whole mask fades over 0.5 s and then deactivates itself, unless DoMask kills the
        // tween first.
        CanvasGroup canvasGroup = this.gameObject.GetAddComponent<CanvasGroup>();
        // start fade
        canvasGroup.DOFade(0f, MASK_OUT_TIME).OnComplete(() => {
            gameObject.gameObject.SetActive(false);
        });

        // afterCancell is cleared after it runs, so it fires once. In the hint variants it clears
        // onMaskClicked, so the next hint call shows its panel instead of cancelling.
        if (afterCancell != null)
        {
            afterCancell();
            afterCancell = null;
        }
    }

    /// <summary>
    /// The panel is prepared at 0.85 scale and alpha 0. It appears only in DoMask's callback, after
    /// the mask has faded in, and is raised after the targets so it sits above them.
    /// </summary>
    public void DoMagicMask(Transform targetParent, params Transform[] targets)
    {
        magicTutorial.localScale = START_SCALE * Vector3.one;
        CanvasGroup cg = magicTutorial.gameObject.GetAddComponent<CanvasGroup>();
        cg.alpha = 0f;
        Action callBack = () =>
        {
            cg.DOFade(1f, MASK_IN_TIME);
            magicTutorial.DOScale(Vector3.one,MASK_IN_TIME);
            magicTutorial.gameObject.SetActive(true);
        };

        objectsShouldHideWhenCancel = new List<GameObject>();
        objectsShouldHideWhenCancel.Add(magicTutorial.gameObject);

        DoMask(targetParent, callBack,targets);
        RaiseUpLayerAffair.RaiseUpTo(targetParent == null ? transform : targetParent, magicTutorial);
    }

    /// <summary>
    /// Works like DoMagicMask but on the clone panel.
    /// </summary>
    public void DoMagicMaskClone(Transform targetParent, params Transform[] targets)
    {
        magicTutorialClone.localScale = START_SCALE * Vector3.one;
        CanvasGroup cg = magicTutorialClone.gameObject.GetAddComponent<CanvasGroup>();
        cg.alpha = 0f;
        Action callBack = () =>
        {
            cg.DOFade(1f, MASK_IN_TIME);
            magicTutorialClone.DOScale(Vector3.one, MASK_IN_TIME);
            magicTutorialClone.gameObject.SetActive(true);
        };

        objectsShouldHideWhenCancel = new List<GameObject>();
        objectsShouldHideWhenCancel.Add(magicTutorialClone.gameObject);

        DoMask(targetParent, callBack, targets);
        RaiseUpLayerAffair.RaiseUpTo(targetParent == null ? transform : targetParent, magicTutorialClone);
    }

    /// <summary>
    /// The list is filled after DoMask here, which does not change anything, because DoMask does
    /// not read it.
    /// </summary>
    public void DoUniversalMask(Transform targetParent, params Transform[] targets)
    {
        universalTutorial.localScale = START_SCALE * Vector3.one;
        CanvasGroup cg = universalTutorial.gameObject.GetAddComponent<CanvasGroup>();
        cg.alpha = 0f;
        Action callBack = () =>
        {
            cg.DOFade(1f, MASK_IN_TIME);
            universalTutorial.DOScale(Vector3.one, MASK_IN_TIME);
            universalTutorial.gameObject.SetActive(true);
        };
        DoMask(targetParent, callBack, targets);
        RaiseUpLayerAffair.RaiseUpTo(targetParent == null ? transform : targetParent, universalTutorial);

        objectsShouldHideWhenCancel = new List<GameObject>();
        objectsShouldHideWhenCancel.Add(universalTutorial.gameObject);
    }

    /// <summary>
    /// Works like DoUniversalMask but on the clone panel.
    /// </summary>
    public void DoUniversalMaskClone(Transform targetParent, params Transform[] targets)
    {
        universalTutorialClone.localScale = START_SCALE * Vector3.one;
        CanvasGroup cg = universalTutorialClone.gameObject.GetAddComponent<CanvasGroup>();
        cg.alpha = 0f;
        Action callBack = () =>
        {
            cg.DOFade(1f, MASK_IN_TIME);
            universalTutorialClone.DOScale(Vector3.one, MASK_IN_TIME);
            universalTutorialClone.gameObject.SetActive(true);
        };
        DoMask(targetParent, callBack, targets);
        RaiseUpLayerAffair.RaiseUpTo(targetParent == null ? transform : targetParent, universalTutorialClone);

        objectsShouldHideWhenCancel = new List<GameObject>();
        objectsShouldHideWhenCancel.Add(universalTutorialClone.gameObject);
    }

    /// <summary>
    /// Raises the menu above the mask with no panel. The click handler only calls the given event
    /// and does not cancel the mask itself. afterCancell clears the handler once a cancel happens.
    /// </summary>
    public void DoMenueMask(Action onMaskClickedEvent = null)
    {
        onMaskClicked = () => {
            if(onMaskClickedEvent != null)
            {
                onMaskClickedEvent();
            }
        };
        afterCancell = () =>
        {
            onMaskClicked = null;
        };
        DoMask(transform,null,menu);
    }

    /// <summary>
    /// Acts as a toggle. If a click handler is already set, this call cancels the mask and returns
    /// without showing anything. Otherwise it shows the unlock panel with text chosen by tag.
    /// </summary>
    public void DoProUnlockedMask(string tag, Action onMaskClickedEvent, Transform targetParent, params Transform[] targets)
    {
        if(onMaskClicked != null)
        {
            // press mask to close itself;
            CancelDomask();
            return;
        }

        SetUnlockText(tag);

        unlockTutorial.localScale = START_SCALE * Vector3.one;
        CanvasGroup cg = unlockTutorial.gameObject.GetAddComponent<CanvasGroup>();
        cg.alpha = 0f;
        Action callBack = () =>
        {
            cg.DOFade(1f, MASK_IN_TIME);
            unlockTutorial.DOScale(Vector3.one, MASK_IN_TIME);
            unlockTutorial.gameObject.SetActive(true);
        };
        DoMask(targetParent, callBack, targets);
        RaiseUpLayerAffair.RaiseUpTo(targetParent == null ? transform : targetParent, unlockTutorial);

        objectsShouldHideWhenCancel = new List<GameObject>();
        objectsShouldHideWhenCancel.Add(unlockTutorial.gameObject);

        // Clicking cancels first. That runs afterCancell, which clears onMaskClicked, and the
        // caller's event is then still called through this closure.
        onMaskClicked = () => {
            CancelDomask();
            if (onMaskClickedEvent != null) {
                onMaskClickedEvent();
            }
        };
        afterCancell = () => {
            onMaskClicked = null;
        };
    }

    /// <summary>
    /// An unknown tag leaves the previous text in place.
    /// </summary>
    private void SetUnlockText(string tag)
    {
        switch(tag)
        {
            case "bomb":
                unlockText.text = "The BOMB is not available now.\nReach level 2 to unlock it!";
                break;
            case "shuffle":
                unlockText.text = "The SHUFFLE is not available now.\nReach level 4 to unlock it!";
                break;
            case "universal":
                unlockText.text = "The MAGIC LETTER is not available \nnow.Reach level 24 to unlock it!";
                break;
            case "magic":
                unlockText.text = "The WAND is not available now. \nReach level 15 to unlock it!";
                break;
            case "slot":
                unlockText.text = "Play slot machine to get a booster \nbefore the level beginning!";
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Follows the same toggle and click rules as DoProUnlockedMask, using the bomb-disabled panel
    /// and no text.
    /// </summary>
    public void DoBombDisabledMask(Action onMaskClickedEvent, Transform targetParent, params Transform[] targets)
    {
        if (onMaskClicked != null)
        {
            // press mask to close itself;
            CancelDomask();
            return;
        }
        
        bombDisabled.localScale = START_SCALE * Vector3.one;
        CanvasGroup cg = bombDisabled.gameObject.GetAddComponent<CanvasGroup>();
        cg.alpha = 0f;
        Action callBack = () =>
        {
            cg.DOFade(1f, MASK_IN_TIME);
            bombDisabled.DOScale(Vector3.one, MASK_IN_TIME);
            bombDisabled.gameObject.SetActive(true);
        };
        DoMask(targetParent, callBack, targets);
        RaiseUpLayerAffair.RaiseUpTo(targetParent == null ? transform : targetParent, bombDisabled);

        objectsShouldHideWhenCancel = new List<GameObject>();
        objectsShouldHideWhenCancel.Add(bombDisabled.gameObject);

        onMaskClicked = () => {
            CancelDomask();
            if (onMaskClickedEvent != null)
            {
                onMaskClickedEvent();
            }
        };
        afterCancell = () => {
            onMaskClicked = null;
        };
    }

    /// <summary>
    /// Follows the same toggle and click rules as DoProUnlockedMask, using the donut hint panel.
    /// </summary>
    public void DoDonutHintMask(Action onMaskClickedEvent, Transform targetParent, params Transform[] targets)
    {
        if (onMaskClicked != null)
        {
            // press mask to close itself;
            CancelDomask();
            return;
        }

        donutHint.localScale = START_SCALE * Vector3.one;
        CanvasGroup cg = donutHint.gameObject.GetAddComponent<CanvasGroup>();
        cg.alpha = 0f;
        Action callBack = () =>
        {
            cg.DOFade(1f, MASK_IN_TIME);
            donutHint.DOScale(Vector3.one, MASK_IN_TIME);
            donutHint.gameObject.SetActive(true);
        };
        DoMask(targetParent, callBack, targets);
        RaiseUpLayerAffair.RaiseUpTo(targetParent == null ? transform : targetParent, donutHint);

        objectsShouldHideWhenCancel = new List<GameObject>();
        objectsShouldHideWhenCancel.Add(donutHint.gameObject);

        onMaskClicked = () => {
            CancelDomask();
            if (onMaskClickedEvent != null)
            {
                onMaskClickedEvent();
            }
        };
        afterCancell = () => {
            onMaskClicked = null;
        };
    }

    /// <summary>
    /// With no handler set, a click on the mask does nothing and the mask stays up.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if(onMaskClicked != null)
        {
            onMaskClicked();
        }
    }
}
