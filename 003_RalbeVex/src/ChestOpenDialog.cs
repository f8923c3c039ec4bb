/*
 * Shows a chest-opening dialog whose reward items fly out of the chest after the player taps open.
 * OnLoad reads the chest type and reward list from a Hashtable, builds the item views hidden, and
 * starts a looping idle animation. Tapping open levels up the chest through LevelsDataMngr and
 * waits for the current idle loop to finish. It then reveals the open animation and runs
 * FlyItemsCor, which animates each item in turn and finally swaps the open button for the claim
 * button. Claim closes the dialog with a fade.
 */
using SYVORIX;
using SYVORIX.UIFrame;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChestOpenDialog : AY_DialogView
{
    public Transform itemContainer;
    public GameObject itemPrefab;
    public GameObject claimBtn;
    public GameObject openBtn;

    ChestType chestType;

    public Image chestImg;
    public Sprite[] levelChestSprites;
    public Sprite[] starChestSprites;
    public Image[] UnopenImgs;
    public Image openImg;


    public Animation waitAnimation;
    public GameObject openAnimationGo;
    float waitAnimStartTime;

    public override void OnLoad(object args)
    {
        base.OnLoad(args);
        Hashtable h = args as Hashtable;
        // The "ChestType" entry must be a string naming a ChestType member, and "chestInfo" must
        // be a List<ItemInfo>.
        chestType = (ChestType)System.Enum.Parse(typeof(ChestType), (string)h["ChestType"]);

        AddItems(h["chestInfo"] as List<ItemInfo>);
        claimBtn.SetActive(false);
        openBtn.SetActive(true);
        StartWaitAnimation();
        SetImg(chestType);
    }

    void SetImg(ChestType chestType)
    {
        // In each sprite array, index 0 is the closed chest and index 1 the opened chest. Every
        // type other than LevelChest uses the star sprites.
        if (chestType == ChestType.LevelChest)
        {
            foreach (var item in UnopenImgs)
            {
                item.sprite = levelChestSprites[0];
            }
            openImg.sprite = levelChestSprites[1];
        }
        else
        {
            foreach (var item in UnopenImgs)
            {
                item.sprite = starChestSprites[0];
            }
            openImg.sprite = starChestSprites[1];
        }
    }

    void OnBtnOpenClick()
    {
        AudioHelper.PlaySound("BattleScreen/" + OtherSound.box_open.ToString());
        LevelsDataMngr.Instance.ChestLevelUp(chestType);
        openBtn.GetComponent<AY_Button>().interactable = false;
        openBtn.GetAddComponent<CanvasGroup>().DOFade(0f, 0.2f);
        // The open animation and the item fly-out start only once the idle loop finishes, not at
        // the moment of the click.
        StopWaitAnimation();
        GetRemoteRecorder();
    }

    private void GetRemoteRecorder()
    {
        if (SelbeRix.Facebook.FacebookUtils.IsLoggedIn())
        {
            FBHelper.GetRemoteRecoder(null);
        }
    }

    IEnumerator FlyItemsCor()
    {
        yield return new WaitForSeconds(1f);
        itemContainer.gameObject.SetActive(true);
        Vector2 offset = new Vector3(0, -300);
        int distance = 100;
        // The items start spread across 100 units, whatever their final layout. With 3 children
        // the gap is 100 / 2 = 50, so the starting x values are -50, 0 and 50. A single child gets
        // gap 0 and starts at x = -50.
        int gap = itemContainer.childCount > 1 ? distance / (itemContainer.childCount - 1) : 0;
        for (int i = 0; i < itemContainer.childCount; i++)
        {
            itemContainer.GetChild(i).localScale = Vector3.zero;
        }
        for (int i = 0; i < itemContainer.childCount; i++)
        {
            float x = -distance / 2 + i * gap;
            offset.x = x;
            yield return new WaitForSeconds(0.2f);
            FlyItem(itemContainer.GetChild(i).gameObject, offset);
        }
        yield return new WaitForSeconds(0.3f);
        openBtn.SetActive(false);
        claimBtn.SetActive(true);
        // From() makes the claim button fade in from alpha 0 to its current alpha.
        claimBtn.GetAddComponent<CanvasGroup>().DOFade(0f, 0.2f).From();
    }

    void FlyItem(GameObject itemGo, Vector2 offset)
    {
        // The position that AddItems gave the item is kept as the tween target. The item then
        // starts at the fan x, 300 units below that target.
        Vector3 finalPos = itemGo.transform.localPosition;
        itemGo.transform.localPosition = new Vector3(offset.x, offset.y + finalPos.y, 0);
        itemGo.transform.localScale = Vector3.zero;

        itemGo.transform.DOLocalMove(finalPos, 0.3f).SetEase(Ease.OutBack);
        itemGo.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            ShopItemView itemView = itemGo.GetComponent<ShopItemView>();
            if (itemView != null)
            {
                itemView.PlayParticle();
            }
        });
    }


    void OnBtnClaimClick()
    {
        viewManager.CloseCurrDialogOnFade();
    }
    protected override void OnAndroidBackClick()
    {

    }

    void AddItems(List<ItemInfo> itemList)
    {
        // The total spread in x depends on the count. One item sits at x = 0. Two items use 240,
        // giving x = -120 and 120. Three or more use 360; for 4 items the gap is 120, giving -180,
        // -60, 60 and 180. An empty list creates nothing.
        int totalAngle = 360;
        if (itemList.Count == 2)
        {
            totalAngle = 240;
        }
        else if (itemList.Count == 1)
        {
            totalAngle = 0;
        }
        int gap = itemList.Count > 1 ? totalAngle / (itemList.Count - 1) : 0;
        for (int i = 0; i < itemList.Count; i++)
        {
            GameObject itemGo = Instantiate(itemPrefab);
            itemGo.transform.SetParent(itemContainer);

            float x = -totalAngle / 2 + i * gap;
            itemGo.transform.localScale = Vector3.one;
            itemGo.transform.localPosition = Vector3.zero;
            itemGo.transform.SetLocalPosX(x);
            ShopItemView itemView = itemGo.GetComponent<ShopItemView>();
            Hashtable h = new Hashtable();
            h["itemInfo"] = itemList[i];
            itemView.Init(h);
        }
        // The container stays hidden until FlyItemsCor shows it after the chest opens.
        itemContainer.gameObject.SetActive(false);
    }

    void StartWaitAnimation()
    {
        waitAnimation.Play();
        waitAnimStartTime = Time.time;
    }

    void StopWaitAnimation()
    {
        float gapTime = GetWaitTime();
        WaitForSecondsDo(gapTime, () =>
       {
           waitAnimation.Stop();
           waitAnimation.gameObject.transform.parent.gameObject.SetActive(false);
           openAnimationGo.SetActive(true);
           StartCoroutine(FlyItemsCor());
       });
    }

    /// <summary>
    /// Returns the seconds left until the looping clip ends its current cycle, counted from
    /// waitAnimStartTime. Example: start 10, clip length 1.5, now 12.2. The count grows to 1.5 and
    /// then 3.0, and the method returns 13.0 - 12.2 = 0.8. If no time has passed, it returns 0.
    /// </summary>
    float GetWaitTime()
    {
        float nowTime = Time.time;
        float animTimeCount = 0;
        while (waitAnimStartTime + animTimeCount < nowTime)
        {
            animTimeCount += waitAnimation.clip.length;
        }
        return waitAnimStartTime + animTimeCount - nowTime;
    }

}
