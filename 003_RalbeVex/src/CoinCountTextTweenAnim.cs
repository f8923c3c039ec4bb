using System.Collections;
using UnityEngine;
using TMPro;

/// <summary>
/// Counts the coin label up to the new balance once the flying coins land. InitCount gathers the
/// coins received since the label was last counted up; StartCoinTextTween then raises the label
/// from the balance before them to the balance now.
/// </summary>
public class CoinCountTextTweenAnim : MonoBehaviour
{
    private static CoinCountTextTweenAnim instance;
    public static CoinCountTextTweenAnim Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("CoinCountTextTweenAnim").AddComponent<CoinCountTextTweenAnim>();
            }
            return instance;
        }
    }

    private int pendingCount = 0;

    void Awake()
    {
        instance = this;
    }

    public void InitCount(int count)
    {
        pendingCount += count;
    }

    /// <summary>
    /// The label rises by countPerSecond coins a second, taking at most maxDuration seconds.
    /// </summary>
    public void StartCoinTextTween(int countPerSecond, float maxDuration)
    {
        StopAllCoroutines();
        int to = GoodsManager.coinCount;
        int from = to - pendingCount;
        pendingCount = 0;
        StartCoroutine(CountUp(CoinsFlyAnim.CoinCountText, from, to, Mathf.Min(maxDuration, (to - from) / (float)countPerSecond)));
    }

    IEnumerator CountUp(TextMeshProUGUI text, int from, int to, float duration)
    {
        float time = 0f;
        while (time < duration)
        {
            text.text = string.Format("{0:N0}", from + (int)((to - from) * time / duration));
            yield return null;
            time += Time.deltaTime;
        }
        text.text = string.Format("{0:N0}", to);
    }
}
