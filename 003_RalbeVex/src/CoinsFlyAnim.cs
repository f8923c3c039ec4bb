/*
 * Plays a staggered burst of coins flying from srcTrans to destTrans. PlayCoinsFlyAnim first
 * disables UI input and stores the callback. It then readies a reused pool of nine coins, computes
 * the target local position and starts a coroutine that launches one per-coin coroutine every 0.08
 * seconds. Each coin scales up, hops, spins along rotateCurve with DOTween and then descends to
 * the target. On arrival, a visible coin plays the particle effect, and the first such coin in a
 * run starts the count-text tween and sound. The last coin's completion invokes the callback once
 * and re-enables the UI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System;
using TMPro;
using UnityEngine.UI;
using SYVORIX.UIFrame;

/// <summary>
/// 金币飞行动画 ,整体结构: 叶子节点是Coin
/// </summary>
public class CoinsFlyAnim : MonoBehaviour 
{
    public Transform itemContainer;
    public Transform srcTrans;
    public Transform destTrans;

    public GameObject coinPrefab;
    private List<GameObject> coinList = new List<GameObject>();

    private static TextMeshProUGUI m_coinCountText;
    public static TextMeshProUGUI CoinCountText
    {
        get
        {
            // Resolves the text on every read by searching the scene, preferring a HomeScreen and
            // otherwise using the BattleScreen, so a value given to the setter is replaced on the
            // next read.
            HomeScreen homeScreen = FindObjectOfType<HomeScreen>();
            if (homeScreen )
            {
                m_coinCountText = homeScreen.CoinCountText;
            }
            else
            {
                BattleScreen battleScreen = FindObjectOfType<BattleScreen>();
                m_coinCountText = battleScreen.CoinCountText;
            }
            return m_coinCountText;
        }
        set { m_coinCountText = value; }
    }


    /// <summary>
    /// MoreCoins按钮脚本，用于缩放
    /// </summary>
    public AY_BreathEffect moreCoinBtn;

    /// <summary>
    /// 金币特效
    /// </summary>
    public ParticleSystem coinParticle;

    /// <summary>
    /// 产生金币个数
    /// </summary>
    const int coinCount = 9;

    /// <summary>
    /// 金币放大比例
    /// </summary>
    const int coinScale = 60;

    /// <summary>
    /// Captured from the first coin ever initialized and restored on each reset, so every run
    /// starts coins from the same orientation.
    /// </summary>
    private Quaternion localRorate;
    private bool localRorateInited = false;

    /// <summary>
    /// 目标位置
    /// </summary>
    private Vector3 destLocalPos = Vector3.zero;

    /// <summary>
    /// 飞行时间
    /// </summary>
    private float flyAnimTime = 1.5f;

    /// <summary>
    /// 金币翻转次数
    /// </summary>
    public int rotateTimes = 12;

    /// <summary>
    /// Held for the current run and cleared after the last coin invokes it, so it fires at most
    /// once per call.
    /// </summary>
    private Action flyEndCallBack;

    #region 创建金币

    /// <summary>
    /// item 素材旋转曲线
    /// </summary>
    [Tooltip("金币旋转曲线")]
    public AnimationCurve rotateCurve;

    /// <summary>
    /// Fills the pool on the first call and only resets it afterwards; the reset loop indexes up to
    /// coinCount, relying on the pool holding exactly that many coins. Either way each coin ends
    /// hidden at zero scale near the source.
    /// </summary>
    private void CreateAndInitCoinItems()
    {
        if (coinList.Count > 0)
        {
            for (int i = 0; i < coinCount; i++)
            {
                var coin = coinList[i];
                InitCoinPos(coin);
                coin.transform.localScale = Vector3.zero;

                InitCoinApha(coin);
            }

        }
        else
        {
            for (int i = 0; i < coinCount; i++)
            {
                GameObject tempCoin = Instantiate(coinPrefab);
                tempCoin.name = "coin_" + (i + 1);
                tempCoin.transform.SetParent(itemContainer);

                InitCoinPos(tempCoin);
                tempCoin.transform.localScale = Vector3.zero;

                InitCoinApha(tempCoin);

                coinList.Add(tempCoin);
            }
        }

    }

    /// <summary>
    /// 初始化coin 的位置和旋转
    /// </summary>
    /// <param name="coin"></param>
    private void InitCoinPos(GameObject coin)
    {
        if (!localRorateInited)
        {
            localRorateInited = true;
            localRorate = coin.transform.localRotation;
        }

        coin.transform.localRotation = localRorate;

        Vector3 pos = srcTrans.position;
        // World z is pinned to -1, the same depth GetDestLocalPos gives the target, so the flight
        // stays in one plane.
        pos.z = -1;
        // x and y both scatter around the source. For example, Range giving 0.2 puts x 0.2 left of
        // it.
        pos.x = srcTrans.position.x - 1 * UnityEngine.Random.Range(-0.3f, 0.3f);
        pos.y = srcTrans.position.y - 1 * UnityEngine.Random.Range(-0.15f, 0.15f);
        coin.transform.position = pos;
    }

    private void InitCoinApha(GameObject coin)
    {
        coin.SetActive(false);
    }


    #endregion

    #region 飞行动画
    /// <summary>
    /// 获取目标位置
    /// </summary>
    /// <returns>目标目标的localPosition</returns>
    private Vector3 GetDestLocalPos()
    {

        // Converts destTrans's world position to a local position by briefly moving coinPrefab
        // there, reading localPosition and putting it back; it returns zero for an empty pool, so
        // it must run after CreateAndInitCoinItems.
        if (coinList.Count > 0)
        {
            Vector3 orgpos = coinPrefab.transform.position;
            Vector3 destpos = destTrans.position;
            destpos.z = -1;
            coinPrefab.transform.position = destpos;


            Vector3 localpos = coinPrefab.transform.localPosition;

            coinPrefab.transform.position = orgpos;

            return localpos;
        }
        return Vector3.zero;
    }



    /// <summary>
    /// 播放金币飞行动画，播放动画时禁止UI操作
    /// </summary>
    public void PlayCoinsFlyAnim(Action flyEndCallBack = null)
    {
        this.flyEndCallBack = flyEndCallBack;

        // Input stays disabled until the last coin's completion handler calls SetEnable.
        AY_ViewManager.main.SetDisable();

        // Reset per run so only the first visible coin to land triggers the count tween and sound.
        hasPlayAudio = false;
        CreateAndInitCoinItems();

        destLocalPos = GetDestLocalPos();
        StartCoroutine(PlayCoinsFlyCor());
    }

    bool hasPlayAudio = false;

    /// <summary>
    /// 播放单个金币动画
    /// </summary>
    private IEnumerator PlayOneCoinAnim(GameObject coin, int index, bool isTheEnd = false)
    {
        // Fraction of flyAnimTime spent spinning before the descent: with 1.5 s, the coin spins
        // alone for 0.9 s, then moves to the target over the remaining 0.6 s.
        float aniTime = 0.6f;//金币上飞但没到顶部时，调整旋转顺序

        //上飞
        yield return null;
        if (index != 0)
        {
            coin.SetActive(true);
        }
        // Grows from zero to scale 60 over 0.3 s while rising 100 local units in 0.2 s.
        coin.transform.DOScale(coinScale, 0.3f);
        coin.transform.DOLocalMove(coin.transform.localPosition + new Vector3(0, 100, 0), 0.2f).SetEase(Ease.OutSine);
        yield return new WaitForSeconds(0.2f);

        //旋转
        AudioHelper.PlaySound("BattleScreen/" + OtherSound.coin_rotate);

        // With 12 flips this is (12 + 0.25) × 360 = 4410 degrees about y, added to the current
        // rotation: twelve full turns plus a quarter.
        Vector3 rotateEndValue = new Vector3(0, 360, 0) * (rotateTimes + 0.25f);
        coin.transform.DOLocalRotate(rotateEndValue, flyAnimTime, RotateMode.WorldAxisAdd)
                      .SetEase(rotateCurve);

        // The spin keeps running during the descent, so both tweens end together at flyAnimTime.
        yield return new WaitForSeconds(flyAnimTime * aniTime);

        // 同时旋转坐下移动
        coin.transform.DOLocalMove(destLocalPos, flyAnimTime * (1 - aniTime)).SetEase(Ease.InSine).OnComplete(
            () =>
            {
                //播放结束动画， 金币消失，金币上的数值变动,bumbCoin放大,金币上的特效
                if (coin.activeInHierarchy)
                {
                    // The particle object is hidden again after the effect's duration plus two
                    // seconds.
                    coinParticle.gameObject.SetActive(true);
                    coinParticle.Play();
                    GameUtils.WaitForSecondsDo(coinParticle.main.duration +2 ,() => {
                        coinParticle.gameObject.SetActive(false);
                    });

                    ScaleMoreCoinBtn();
                    if (!hasPlayAudio)
                    {
                        CoinCountTextTweenAnim.Instance.StartCoinTextTween(3000, 0.8f);
                        hasPlayAudio = true;
                        AudioHelper.PlaySound("BattleScreen/" + OtherSound.coin_fly);
                        IncreaseCountText();
                    }
                }

                //coin回收
                coin.SetActive(false);

                //最后一个执行回调和开启UI界面
                if (isTheEnd)
                {
                    // Only the coin flagged last runs this, invoking and clearing the callback
                    // before input is restored.
                    if (flyEndCallBack != null)
                    {
                        flyEndCallBack();
                        flyEndCallBack = null;
                    }
                    AY_ViewManager.main.SetEnable();
                }
            }
            );
    }

    private void IncreaseCountText()
    {

    }

    /// <summary>
    /// 播放金币一套动画
    /// </summary>
    /// <returns></returns>
    private IEnumerator PlayCoinsFlyCor()
    {
        yield return null;
        // Coins launch 0.08 s apart, so with nine coins the last starts 0.64 s after the first;
        // every coin follows the same timeline, so the flagged one lands last.
        for (int i = 0; i < coinList.Count; i++)
        {
            bool isTheEnd = (i == coinList.Count - 1);
            StartCoroutine(PlayOneCoinAnim(coinList[i], i, isTheEnd));
            yield return new WaitForSeconds(0.08f);
        }

    }

    private void ScaleMoreCoinBtn()
    {
    }

    #endregion

    #region 重置动画
    public void ResetAnim()
    {
        ScaleMoreCoinBtn();
    }
    #endregion

}
