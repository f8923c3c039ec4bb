/*
 * Plays pooled UI effects on a canvas: particle prefabs loaded from Resources, flying collectible
 * images and floating score labels. Start loads every prefab under the effects folder, indexes
 * them by matching prefab names to ParticleType names, and builds one pool per ParticleType and
 * one per AnimType. Each pooled object is a parent whose first child holds the visual;
 * AddParticleChild or AddImgChild creates that child once and reuses it afterwards. The play
 * methods take a parent from a pool, position it, run DOTween tweens or GameUtils timers, and
 * release it back to the same pool when a timer fires.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ParticlesMngr : MonoBehaviour
{
    [HideInInspector]
    public List<GameObject> allParticles;
    [HideInInspector]
    public Dictionary<ParticleType, GameObject> indexedParticles;
    [HideInInspector]
    public Dictionary<ParticleType, ObjectPool<GameObject>> particlePools;
    [HideInInspector]
    public Dictionary<AnimType, ObjectPool<GameObject>> animPools;

    /// <summary>
    /// Set in Start, so scripts that read it before this component's Start has run do not get this
    /// instance.
    /// </summary>
    public static ParticlesMngr instance;

    public const string PARTICLE_PATH = "Effects/FX/";

    public Canvas canvas;

    void Start()
    {
        instance = this;
        //在这里加载。更加灵活
        LoadEffects();
        IndexParticles();

        animPools = new Dictionary<AnimType, ObjectPool<GameObject>>();
        // Pool keys are the integers 0 to member count minus one cast to the enum, here and for
        // ParticleType, so they line up with enum members only when those are numbered
        // consecutively from zero.
        int length = Enum.GetNames(typeof(AnimType)).Length;
        for (int i = 0; i < length; i++)
        {
            animPools.Add((AnimType)i, new ObjectPool<GameObject>(OnGetObject, OnReleaseObject));
        }
    }

    void OnGetObject(GameObject target)
    {
        target.SetActive(true);
    }

    void OnReleaseObject(GameObject target)
    {
        target.SetActive(false);
        target.transform.SetParent(canvas.transform);
    }

    void LoadEffects()
    {
        allParticles = Resources.LoadAll<GameObject>(PARTICLE_PATH).ToList();
    }

    void IndexParticles()
    {
        particlePools = new Dictionary<ParticleType, ObjectPool<GameObject>>();
        indexedParticles = new Dictionary<ParticleType, GameObject>();

        int particleTypeNum = Enum.GetNames(typeof(ParticleType)).Length;
        // Pairs each loaded prefab with the ParticleType whose name it equals exactly; prefabs
        // matching no type are ignored, types without a prefab get no entry, and two prefabs
        // matching one type make Add throw.
        for (int j = 0; j < allParticles.Count; j++)
        {
            for (int i = 0; i < particleTypeNum; i++)
            {
                if (allParticles[j].name == ((ParticleType)i).ToString())
                {
                    indexedParticles.Add((ParticleType)i, allParticles[j]);
                }
            }
        }

        for (int i = 0; i < particleTypeNum; i++)
        {
            particlePools.Add((ParticleType)i, new ObjectPool<GameObject>(OnGetParticel, OnReleaseParticel));
        }
    }

    /// <summary>
    /// With a positive delayHideTime the parent returns to the pool after that many seconds. With
    /// zero or a negative value nothing is scheduled, an error is logged, and the returned object
    /// stays out of the pool unless the caller destroys it. The indexed prefab for type must exist,
    /// because AddParticleChild reads it.
    /// </summary>
    public GameObject PlayParticleAt(Vector3 wordPosition, ParticleType type, float delayHideTime)
    {
        GameObject particle = particlePools[type].Get();

        AddParticleChild(particle, type);
        particle.transform.SetParent(transform, false);
        particle.name = type.ToString();
        particle.transform.position = wordPosition;

        particle.SetActive(true);

        if (delayHideTime > 0)
        {
            GameUtils.WaitForSecondsDo(delayHideTime, () =>
            {
                particlePools[type].Release(particle);
            });
        }
        else
        {
            Debug.LogError("错误！第三个参数不能传负值，否则物体不会被重复利用而多消耗内存，如必须使用，请在适当时机对本函数返回的GanmeObject进行销毁操作！");
        }

        return particle;
    }

    public void ReleaseParticles(Dictionary<ParticleType, GameObject> particles)
    {
        if(particles==null || particles.Count <= 0)
        {
            return;
        }
        foreach (var item in particles)
        {
            particlePools[item.Key].Release(item.Value);
        }
    }

    /// <summary>
    /// Instantiates the visual only when target has no children; otherwise it reuses child 0, so a
    /// parent keeps one instance across pool cycles. Without wordPos the child goes under target at
    /// target's world position. With wordPos it is created under wordPos, and the caller must move
    /// it under target. Target is always left inactive for callers to show after positioning.
    /// </summary>
    public GameObject AddParticleChild(GameObject target, ParticleType type, Transform wordPos = null)
    {
        GameObject go = null;
        if (target.transform.childCount <= 0)
        {
            if (wordPos == null)
            {
                go = GameObject.Instantiate(indexedParticles[type]);
                go.transform.SetParent(target.transform,false);
                go.transform.position = target.transform.position;
            }
            else
            {
                go = GameObject.Instantiate(indexedParticles[type], wordPos, false);
            }
        }
        else
        {
            go = target.transform.GetChild(0).gameObject;
        }

        target.SetActive(false);
        return go;
    }

    void OnGetParticel(GameObject target)
    {
        target.SetActive(false);
    }

    /// <summary>
    /// Parks the parent under the canvas, hides it and recentres child 0 on it; parents handed out
    /// by the play methods get that child from AddParticleChild before they are released.
    /// </summary>
    void OnReleaseParticel(GameObject target)
    {
        target.transform.SetParent(canvas.transform);
        target.SetActive(false);
        target.transform.GetChild(0).localPosition = Vector3.zero;
    }

    /// <summary>
    /// The parent RectTransform travels and spins from startWordPos to wordPos while the child
    /// eases from the start point toward the parent's centre. On arrival callBack receives target,
    /// the parent is hidden after config.delayTimeToHide seconds and released after 1 second; the
    /// two timers run independently, so a hide delay above 1 second fires after the release.
    /// </summary>
    public void PlayFollowFlyParticle(Transform startWordPos, ParticleType type, Vector3 wordPos, Action<UnityEngine.Object> callBack, UnityEngine.Object target, CurveFlyConfig config = null)
    {
        GameObject particleParent = particlePools[type].Get();
        GameObject particle = AddParticleChild(particleParent, type, startWordPos);
        particle.SetActive(false);

        particleParent.SetActive(true);
        RectTransform rect = particleParent.GetComponent<RectTransform>();
        if (rect == null)
        {
            rect = particleParent.AddComponent<RectTransform>();
        }

        // The random offset moves only the parent. Example: an offset of (30, -20) with unit scale
        // and no rotation leaves the child, placed at the start point, at local (-30, 20);
        // DOLocalMove then pulls it to (0, 0), which bends the path.
        float x = UnityEngine.Random.Range(config.startXOffsetRange.x, config.startXOffsetRange.y);
        float y = UnityEngine.Random.Range(config.startYOffsetRange.x, config.startYOffsetRange.y);
        Vector3 offset = new Vector3(x, y, 0);

        rect.SetParent(canvas.transform, false);
        rect.position = startWordPos.position;
        rect.localPosition += offset;

        particle.transform.SetParent(rect, false);
        particle.transform.position = startWordPos.position;
        particle.name = type.ToString();
        GameUtils.WaitForFramesDo(1, () =>
        {
            particle.transform.DOLocalMove(Vector3.zero, config.radiusTime).SetEase(config.radiusCurve); //径向运动
            // WorldAxisAdd adds the random angle to the current Z rotation, which neither pool
            // callback resets, so a reused parent spins on from its last angle.
            rect.DORotate(new Vector3(0, 0, UnityEngine.Random.Range(config.rotateAngleRange.x, config.rotateAngleRange.y)), config.rotateTime, RotateMode.WorldAxisAdd); //自转

            particle.gameObject.SetActive(true);
            rect.DOMove(wordPos, config.positionTime).SetEase(config.moveCurve).OnComplete(() =>
            {
                if (callBack != null)
                {
                    callBack(target);
                }

                GameUtils.WaitForSecondsDo(config.delayTimeToHide, () =>
                {
                    particleParent.gameObject.SetActive(false);
                });

                GameUtils.WaitForSecondsDo(1, () =>         //动画结束1秒后回收。（方便对象池控制保持几个对象不被重复销毁和生成）
                {
                    particlePools[type].Release(particleParent);
                    rect.position = startWordPos.position;
                });
            });
        });
    }

    public Image AddImgChild(GameObject target)
    {
        Image img ;
        if (target.transform.childCount <= 0)
        {
            GameObject imgGo = new GameObject("img");

            img = imgGo.AddComponent<Image>();
            img.transform.SetParent(target.transform, false);
            img.transform.position = target.transform.position;
        }
        else
        {
            img = target.transform.GetComponentInChildren<Image>();
        }

        target.SetActive(false);
        return img;
    }

    /// <summary>
    /// Uses the same offset, radial and spin scheme as PlayFollowFlyParticle, plus fade and scale
    /// tweens, and starts at once instead of a frame later. spriteID wins over sprite; when both
    /// are null the reused image keeps its last sprite.
    /// </summary>
    public void PlayCollectingAnim(Transform targetStart , Transform targetEnd , AnimType type , string spriteID, Action callBack , Sprite sprite = null,CurveFlyConfig config=null)
    {
        GameObject animParent = animPools[type].Get();

        Image img = AddImgChild(animParent);
        if (spriteID != null)
        {
            img.sprite = SpriteDataMngr.Instance.allSprites[spriteID];
        }
        else if (sprite!=null)
        {
            img.sprite = sprite;
        }

        img.SetNativeSize();

        RectTransform rect = animParent.GetComponent<RectTransform>();
        if (rect == null)
        {
            rect = animParent.AddComponent<RectTransform>();
        }

        float x = UnityEngine.Random.Range(config.startXOffsetRange.x, config.startXOffsetRange.y);
        float y = UnityEngine.Random.Range(config.startYOffsetRange.x, config.startYOffsetRange.y);
        Vector3 offset = new Vector3(x,y,0);

        rect.SetParent(canvas.transform, false);
        rect.position = targetStart.position;
        rect.localPosition += offset;

        img.transform.SetParent(rect, false);
        img.transform.position = targetStart.position;
        img.name = type.ToString();

        img.transform.DOLocalMove(Vector3.zero, config.radiusTime).SetEase(config.radiusCurve); //径向运动
        rect.DORotate(new Vector3(0,0,UnityEngine.Random.Range(config.rotateAngleRange.x,config.rotateAngleRange.y)),config.rotateTime, RotateMode.FastBeyond360).SetEase(config.rotateCurve); //自转

        img.gameObject.SetActive(true);
        // The zero-length fade sets the starting alpha immediately before fading to alphaRange.y.
        // Scale follows the same from-x-to-y pattern; for example, scaleRange (0.5, 1) starts at
        // half size and grows to full size over scaleTime.
        img.DOFade(config.alphaRange.x, 0);
        img.DOFade(config.alphaRange.y, config.alphaTime).SetEase(config.alphaCurve);   //透明度

        img.rectTransform.localScale = Vector3.one * config.scaleRange.x;
        img.rectTransform.DOScale(config.scaleRange.y, config.scaleTime).SetEase(config.scaleCurve);   //缩放

        animParent.SetActive(true);
        rect.DOMove(targetEnd.position, config.positionTime).SetEase(config.moveCurve).OnComplete(() =>
        {
            if (callBack != null)
            {
                callBack();
            }

            animParent.gameObject.SetActive(false);     //等动画走完再设置false

            GameUtils.WaitForSecondsDo(0.3f, () =>         //动画结束0.3秒后回收。（方便对象池控制保持几个对象不被重复销毁和生成）
            {
                animPools[type].Release(animParent);
            });
        });
    }

    /// <summary>
    /// Shows num in the type prefab's label at pos, plays its Ani_score clip, hands the parent to
    /// the Message layer and releases it after 2 seconds. The child needs a TextMeshProUGUI and an
    /// Animation under it, or the lookups return null.
    /// </summary>
    public void PlayAddScoreAnim(Vector3 pos , int num ,ParticleType type)
    {
        GameObject scoreParent = particlePools[type].Get();

        GameObject score = AddParticleChild(scoreParent, type);
        scoreParent.transform.SetParent(canvas.transform,false);
        scoreParent.transform.position = pos;
        scoreParent.SetActive(true);

        TextMeshProUGUI scoreLabel = score.GetComponentInChildren<TextMeshProUGUI>();
        Animation scoreAnim = score.GetComponentInChildren<Animation>();

        scoreAnim.CrossFade(AnimType.Ani_score.ToString());
        scoreLabel.text = num.ToString();

        SYVORIX.UIFrame.AY_ViewManager.main.LayerMgr.PopupToLayer(scoreParent.transform, SYVORIX.UIFrame.Layers.Message, 0, false, true);

        GameUtils.WaitForSecondsDo(2f, () =>
        {
            particlePools[type].Release(scoreParent);
        });
    }

}
