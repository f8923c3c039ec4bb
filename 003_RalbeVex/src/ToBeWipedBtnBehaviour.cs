/*
 * Drives one board cell in a battle screen. A cell shows either a candy with a letter or a
 * material image, can have cover objects stacked on it, and moves through the ToBeWippedType
 * states as it is collected, made universal or golden, or refilled. DoStartDo must run once before
 * the other calls, because it picks which image collectionObject points to and caches the
 * animations that later state handlers play. SetCollection and TransformTo send every state change
 * through OnTypeChanged, which picks a handler from the old and new type. OnHit aims at the top
 * cover if there is one, otherwise at the current collection, and reports it through the callbacks
 * set by RegisterEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using SYVORIX.UIFrame;
using TMPro;
using DG.Tweening;

public enum ToBeWippedType
{
    eNone,
    eLetter,
    eUniversalLetter,
    eMaterial,
    eGoldenLetter,
    eCollected,
    eGrabbed
}

public class ToBeWipedBtnBehaviour : P_BasicEventTrigger, ICollectable, IPropAndMachineTarget
{
    /// <summary>
    /// Both events pass the cell's position key, the id that was hit and the hit source; OnHit
    /// raises onCollect for candy and material ids and onTriggerMachine for machine ids.
    /// </summary>
    public event System.Action<string, string, HitSource> onCollect=null;
    public event System.Action<string, string, HitSource> onTriggerMachine=null;

    public TextMeshProUGUI letter = null;
    /// <summary>
    /// Covers sitting on this cell. SortGuests keeps the stack ordered so its top is the cover
    /// drawn frontmost, which is the one GetMyTargetToBeApplied returns and hits act on.
    /// </summary>
    public Stack<CoverageObjects> protections = null;
    public RectTransform saloon = null;//盖板

    public Image baseBg = null;
    public Image candyCollection = null;
    public Image matCollection = null;
    public Image collectionObject = null;

    public Image goldImage = null;

    public ToBeWippedType type = ToBeWippedType.eNone;
    public string position = string.Empty;

    /// <summary>
    /// Alpha that SetState(false) applies to the collection image and the letter text.
    /// </summary>
    private float imgDisableAlpha = 0.5f;
    private float letterDisableAlpha = 0.5f;

    public Animation candyAnim;
    public Animation letterAnim;

    /// <summary>
    /// Letter held while the cell is empty or universal, written back into the text when the cell
    /// becomes a normal letter again.
    /// </summary>
    public string nextLetter = string.Empty;
    /// <summary>
    /// Position keys into CellLayout.instance.cellButtons; those cells get hit in turn when this
    /// cell is hit while collected.
    /// </summary>
    public List<string> relativeMatsPos = null;

    public bool isStarted = false;

    public string nextSpriteID = null;//切换图像之前存储该图像的id（名字）

    public AnimationCurve breathScaleCurve = null;//贴图收集时scale变化曲线 
    public AnimationCurve letterBreathScaleCurve = null;//字母收集时scale变化曲线
    public float totalTime = 1f;//变化时长
    public float maxScale = 1.3f;//最大scale
    public bool isBreathing = false;

    /// <summary>
    /// Greys out or restores the collection image and letter at once with zero-duration fades, and
    /// sets this behaviour's enabled flag to match.
    /// </summary>
    public void SetState(bool state)
    {
        if (!state)
        {
            collectionObject.DOFade(imgDisableAlpha, 0f);
            letter.DOFade(letterDisableAlpha, 0f);
            enabled = false;
        }
        else if (state)
        {
            collectionObject.DOFade(1f, 0f);
            letter.DOFade(1f, 0f);
            enabled = true;
        }
    }
    
    void ClearEvent()
    {
        onCollect = null;
        onTriggerMachine = null;
    }

    /// <summary>
    /// Clears first, so each event holds only the handler from the latest call.
    /// </summary>
    public void RegisterEvent(System.Action<string, string, HitSource> onCollect, System.Action<string, string, HitSource> onTriggerMachine)
    {
        ClearEvent();
        this.onCollect += onCollect;
        this.onTriggerMachine += onTriggerMachine;
    }

    /// <summary>
    /// Returns the cell to eNone and destroys every child of saloon, which is where GuestComeIn
    /// parents cover objects. Unity defers Destroy to the end of the frame, so the children still
    /// count until then.
    /// </summary>
    public void ResetMe()
    {
        nextLetter = string.Empty;
        type = ToBeWippedType.eNone;
        for (int i = 0; i < saloon.childCount; ++i)
        {
            GameObject.Destroy(saloon.GetChild(i).gameObject);
        }
        if (protections != null)
        {
            protections.Clear();
        }
    }

    /// <summary>
    /// Guarded by isStarted so it runs only once. Letter positions use the candy image, material
    /// positions use the material image over a visible base background, and any other position
    /// hides all three and keeps whatever collectionObject was already set to.
    /// </summary>
    public void DoStartDo()
    {
        if (!isStarted)
        {
            isStarted = true;
            if (BattleScreen.instance.IsLetterPos(position))
            {
                collectionObject = candyCollection;
                matCollection.DOFade(0f, 0f);
                baseBg.DOFade(0f, 0f);
            }
            else if (BattleScreen.instance.IsMatPos(position))
            {
                collectionObject = matCollection;
                candyCollection.DOFade(0f, 0f);
                baseBg.DOFade(1f, 0f);
            }
            else
            {
                candyCollection.DOFade(0f, 0f);
                matCollection.DOFade(0f, 0f);
                baseBg.DOFade(0f, 0f);
            }

            candyAnim = candyCollection.GetComponent<Animation>();
            letterAnim = letter.GetComponent<Animation>();

            // Image names store the current collection id (see GetCollection), so clearing them
            // marks the cell as holding nothing.
            candyCollection.name = string.Empty;
            collectionObject.name = string.Empty;

            ResetMe();
        }
    }

    /// <summary>
    /// Triggers the top cover num times; with num 0 or less nothing happens.
    /// </summary>
    public void CheckProtection(int num, Hashtable args = null)
    {
        for (int i = 1; i <= num; ++i)
        {
            CoverageObjects temp = protections.Peek();
            temp.OnTriggered();
        }
    }

    /// <summary>
    /// A cover is pushed only if it is valid and not already on the stack, then the whole stack is
    /// re-sorted.
    /// </summary>
    public void AddCovers(GameObject cover)
    {
        if (protections == null)
        {
            protections = new Stack<CoverageObjects>();
        }
        CoverageObjects temp = cover.GetComponent<CoverageObjects>();
        if (!protections.Contains(temp) && temp.IsValid)
        {
            protections.Push(temp);
        }

        SortGuests();
    }

    /// <summary>
    /// Pops the covers above the one being removed, drops that one, and pushes the others back in
    /// reverse so they keep their order. Example: with the stack A, B, C from top to bottom,
    /// removing B pops A and then B, pushes A back, and leaves A, C.
    /// </summary>
    public void RemoveCovers(GameObject cover)
    {
        if (protections.Count <= 0)
        {
            return ;
        }
        CoverageObjects cob = cover.GetComponent<CoverageObjects>();
        if (!protections.Contains(cob))
        {
            return;
        }
        List<CoverageObjects> removeList = new List<CoverageObjects>();
        CoverageObjects temp = protections.Pop();
        while (temp!=null&&temp.gameObject!=cover)
        {
            removeList.Add(temp);
            temp = protections.Pop();
        }
        for (int i=removeList.Count-1;i>=0;--i)
        {
            protections.Push(removeList[i]);
        }
    }

    /// <summary>
    /// Moves a cover into this cell's saloon. With animIt and a previous owner, it parents the
    /// cover to the main canvas to read its current world position. It then briefly parents it into
    /// saloon at zero offset to learn the destination, tweens from the old position to the new one
    /// over 0.6 seconds, and reparents it into saloon when the tween is done. Without animIt the
    /// cover snaps in at the collection image's size.
    /// </summary>
    public void GuestComeIn(CoverageObjects target, bool animIt = false)
    {
        if (protections == null)//栈内存没有被初始化过
        {
            protections = new Stack<CoverageObjects>();
        }

        RectTransform rect = target.GetComponent<RectTransform>();
        if (animIt)
        {
            if (target.owner != null)
            {
                //保存自己位置
                rect.SetParent(AY_ViewManager.main.MainCanvas.transform as RectTransform);
                rect.localScale = Vector3.one;
                Vector3 oldPos = rect.position;

                rect.SetParent(saloon, false);
                rect.anchoredPosition = Vector3.zero;
                   rect.SetParent(AY_ViewManager.main.MainCanvas.transform as RectTransform);

                Vector3 newPos = rect.position;

                rect.position = oldPos;
                rect.DOMove(newPos, 0.6f).OnComplete(() =>
                {
                    rect.SetParent(saloon, false);
                    rect.anchoredPosition = Vector3.zero;
                });
            }
            else
            {
                rect.SetParent(saloon, false);
                rect.localScale = Vector3.one;
            }

            
        }
        else
        {
            rect.SetParent(saloon, false);
            rect.sizeDelta = collectionObject.rectTransform.sizeDelta;
            rect.anchoredPosition = Vector2.zero;
            rect.localScale = Vector3.one;
        }
        // A valid cover is taken off its previous owner's stack before ownership switches, so two
        // cells do not both track it.
        if (target.owner != null&& target.owner!=this&&target.IsValid)
        {
            target.owner.GuestLeave(target);
        }
        //所有权变更
        target.owner = this;
        if (target.IsValid)
        {        
            AddCovers(target.gameObject);//放进栈里
        }
    }

    /// <summary>
    /// Popping into a list and pushing back in sorted order puts the element that comes last in
    /// CoverageObjects' own ordering on top. Children are then sent to the last sibling in that
    /// same order, so the stack top is also drawn over the others, since later UI siblings render
    /// in front. Inactive covers are included here.
    /// </summary>
    void SortGuests()
    {
        if (protections.Count > 1)
        {
            List<CoverageObjects> tmpList = new List<CoverageObjects>();
            int count = protections.Count;
            for (int i = 0; i < count; ++i)
            {
                tmpList.Add(protections.Pop());
            }
            tmpList.Sort();
            for (int i = 0; i < count; ++i)
            {
                protections.Push(tmpList[i]);
            }
        }

        if (saloon.childCount > 1) {
            CoverageObjects[] coverages = saloon.GetComponentsInChildren<CoverageObjects>(true);
            System.Array.Sort(coverages);
            for (int i = 0; i < coverages.Length; ++i)
            {
                coverages[i].transform.SetAsLastSibling();
            }
        }
    }

    public void GuestLeave(CoverageObjects target)
    {
        RemoveCovers(target.gameObject);
    }


    /// <summary>
    /// Records the id and applies it; ChangeNewCollection then moves the type to eLetter or
    /// eMaterial depending on the position.
    /// </summary>
    public void SetCollection(string spriteID)
    {
        nextSpriteID = spriteID;
        ChangeNewCollection();
    }

    /// <summary>
    /// Scans the stack for a cover with this id; returns false when no stack exists yet.
    /// </summary>
    public bool HasProtectionType(string id)
    {
        if (protections == null)
        {
            return false;
        }
        foreach (CoverageObjects guest in protections)
        {
            if (guest.id == id)
            {
                return true;
            }
        }
        return false;
    }

  

    void ChangeNewCollection()
    {
        // The sprite id is also stored as the image name, which is what GetCollection reports.
        collectionObject.sprite = SpriteDataMngr.Instance.allSprites[nextSpriteID];
        collectionObject.name = nextSpriteID;

        if (BattleScreen.instance.IsLetterPos(position))
        {
            TransformTo(ToBeWippedType.eLetter);
            //如果是新糖果槽
            gameObject.name = letter.text;
        }
        else
        {
            TransformTo(ToBeWippedType.eMaterial);
            gameObject.name = nextSpriteID;
        }
    }

    /// <summary>
    /// Swaps the sprite and id and plays a hit particle, without touching the type or the letter.
    /// </summary>
    public void JustChangeCollection(string id)
    {
        //deal with new sprite 
        collectionObject.sprite = SpriteDataMngr.Instance.allSprites[id];
        collectionObject.name = id;

        ParticlesMngr.instance.PlayParticleAt(transform.position, ParticleType.fx_doughnut_hit, 1.0f);
    }

    /// <summary>
    /// Sets type before calling OnTypeChanged, so the handlers already see the new state.
    /// </summary>
    public void TransformTo(ToBeWippedType type, Hashtable args = null)
    {
        ToBeWippedType oldType = this.type;
        this.type = type;
        OnTypeChanged(oldType, this.type, args);
    }

    /// <summary>
    /// Only the listed old/new pairs do any work; any other pair, such as leaving eMaterial or
    /// eGoldenLetter, just leaves the new type set. eLetter to eLetter and eGrabbed to eLetter both
    /// copy nextLetter into the text.
    /// </summary>
    public void OnTypeChanged(ToBeWippedType oldType, ToBeWippedType newType, Hashtable args)
    {
        switch (oldType)
        {
            case ToBeWippedType.eNone:
                {
                    if (newType == ToBeWippedType.eLetter)
                    {
                        OnFirstSetCollectionLetter();
                    }

                    if (newType == ToBeWippedType.eMaterial)
                    {
                        OnFirstSetCollectionLetter();
                    }

                    break;
                }
            case ToBeWippedType.eLetter:
                {
                    if (newType == ToBeWippedType.eUniversalLetter)
                    {
                        OnBecomeUniversalFromLetter();
                    }

                    if (newType == ToBeWippedType.eGoldenLetter)
                    {
                        OnBecomeGoldenLetterFromLetter();
                    }

                    if (newType == ToBeWippedType.eCollected)
                    {
                        OnBecomeCollectedFromNormalLetter();
                    }

                    if (newType == ToBeWippedType.eLetter)
                    {
                        OnChangeNewLetterOrCandy();
                    }

                    if(newType == ToBeWippedType.eGrabbed)
                    {
                        OnBecomGrabbedFromNormalLetter();
                    }

                    break;
                }
            case ToBeWippedType.eUniversalLetter:
                {
                    if (newType == ToBeWippedType.eLetter)
                    {
                        OnBecomeNormalLetterFromUniversal();
                    }

                    if (newType == ToBeWippedType.eCollected)
                    {
                        OnBecomeCollectedFromUniversal();
                    }

                    if (newType == ToBeWippedType.eUniversalLetter)
                    {
                        //赋换成universal
                        OnBecomeUniversalFromLetter();
                    }

                    break;
                }
            case ToBeWippedType.eCollected:
                {
                    if (newType == ToBeWippedType.eLetter)
                    {
                        OnBecomeNormalLetterFromCollected();
                    }

                    if (newType == ToBeWippedType.eMaterial)
                    {
                        OnBecomeMaterialFromCollected();
                    }
                    break;
                }
            case ToBeWippedType.eGrabbed:
                {
                    if (newType == ToBeWippedType.eLetter)
                    {
                        OnChangeNewLetterOrCandy();
                    }
                    break;
                }
        }

    }

    void OnFirstSetCollectionLetter()
    {
        collectionObject.DOFade(1f, 0f);
    }

    void OnChangeNewLetterOrCandy()
    {
        //nextLetter already get new - get from json 
        letter.text = nextLetter;

        //new candy and letter - fade in 
        collectionObject.DOFade(1f, 0f);
    }

    /// <summary>
    /// Restores the held letter and plays the appear animations on candy and letter. The sound
    /// plays only while lastCandyAppearEffectPlayed is false and then sets that flag, so several
    /// cells refilling in the same context play it once.
    /// </summary>
    void OnBecomeNormalLetterFromCollected()//从gold 去掉后 搞letter
    {
        letter.text = nextLetter;
        letter.gameObject.SetActive(true);

        nextLetter = letter.text;//即 - 后面会清空letter

        candyAnim.Play("Ani_Candy_appear");
        letterAnim.Play("Ani_Candy_appear");


        //直接播动画
        if (!BattleScreen.instance.lastContext.lastCandyAppearEffectPlayed)
        {
            AudioHelper.PlaySound(BattleScreen.instance.viewName + "/" + OtherSound.candy_appear.ToString());
            BattleScreen.instance.lastContext.lastCandyAppearEffectPlayed = true;
        }

        CheckMachinesWhenPutNew();
        goldImage.gameObject.SetActive(false);


        if (!BattleScreen.instance.LevelFinished)
        { 
            MachineManager.instance.DoVirtualMachineCheck(this, -1f);
        }
    }//文字处理可以直接赋过来

    void OnBecomeMaterialFromCollected()
    {
        collectionObject.DOFade(1f, 0.6f);
        CheckMachinesWhenPutNew();
    }
    /// <summary>
    /// Hides the letter, sets both the text and the object name to "*", and shows the universal
    /// sprite through goldImage, which OnBecomeNormalLetterFromUniversal and
    /// OnBecomeCollectedFromUniversal hide again.
    /// </summary>
    void OnBecomeUniversalFromLetter()//总动画
    {
        letter.gameObject.SetActive(false);
        letter.text = "*";
        gameObject.name = "*";
        goldImage.sprite = SpriteDataMngr.Instance.allSprites["unversal_sprite"];
        ParticlesMngr.instance.PlayParticleAt(transform.position, ParticleType.fx_universal_hit, 2.0f);
        goldImage.gameObject.SetActive(true);
    }

    void OnBecomeGoldenLetterFromLetter()
    {
        goldImage.gameObject.SetActive(true);
    }

    void OnBecomeNormalLetterFromUniversal()
    {
        goldImage.gameObject.SetActive(false);
    }

    void OnBecomeCollectedFromNormalLetter()
    {
        LoseCollection();
    }

    void OnBecomeCollectedFromUniversal()
    {
        LoseCollection();
        goldImage.sprite = null;
        goldImage.gameObject.SetActive(false);
    }

    void OnBecomGrabbedFromNormalLetter()
    {
        LoseCollection();
    }

    /// <summary>
    /// Fades the image out at once and clears the letter and the image name. The sprite stays
    /// assigned, so GetCollection then returns the empty name.
    /// </summary>
    void LoseCollection()
    {
        collectionObject.DOFade(0f, 0f);

        letter.text = string.Empty;
        collectionObject.name = string.Empty;
    }

    void LoseLetter()
    {
        letter.text = string.Empty;
    }

    /// <summary>
    /// A universal cell first goes back to eLetter, which hides goldImage, before the held letter
    /// is restored and shown.
    /// </summary>
    public void OnGetLetterAfterTrigger()
    {
        if (type == ToBeWippedType.eUniversalLetter)
        {
            TransformTo(ToBeWippedType.eLetter);
        }

        letter.text = nextLetter;
        letter.gameObject.SetActive(true);

        nextLetter = letter.text;

        letterAnim.Play("Ani_Candy_appear");
        CheckMachinesWhenPutNew();
        BattleScreen.instance.SetDisable(1f);
        MachineManager.instance.DoVirtualMachineCheck(this, -1f);
    }

    public string GetCollection()
    {
        if (collectionObject.sprite != null)
        {
            return collectionObject.name;
        }

        return string.Empty;
    }

    /// <summary>
    /// The top cover takes hits before the collection beneath it.
    /// </summary>
    public string GetMyTargetToBeApplied()
    {
        if (protections != null && protections.Count > 0)
        {
            return protections.Peek().id;
        }
        else
        {
            return GetCollection();
        }
    }

    /// <summary>
    /// Example: with one cover on the stack, that cover's id is classified; if GameConst reports it
    /// as a machine, onTriggerMachine fires and onCollect does not. CheckMatsPosWhenHit runs after
    /// the handlers, so if a handler moves this cell to eCollected, the related material cells are
    /// hit in the same call.
    /// </summary>
    public void OnHit(HitSource source)
    {
        string target = GetMyTargetToBeApplied();
        ObjectType tType = GameConst.GetType(target);
        if (tType == ObjectType.eCandy || tType == ObjectType.eMaterial)
        {
            //deal with candies 
            if (onCollect != null)
            {
                onCollect(position, target, source);
            }

            if (BattleScreen.instance.IsMatPos(position))
            {
                //deal with materials
                CheckMachinesWhenPutNew();
            }
        }

        if (tType == ObjectType.eMachine && onTriggerMachine != null)
        {
            onTriggerMachine(position, target, source);
        }

        CheckMatsPosWhenHit();
    }


    public void Breath()
    {
        StartCoroutine(BreathAnim());
    }

    public void LetterBreath()
    {
        StartCoroutine(LetterBreathAnim());
    }

    /// <summary>
    /// Waits one frame, then each frame sets the cell's scale from the curve at elapsed/totalTime.
    /// With totalTime 1 and 0.5 seconds elapsed, it samples the curve at 0.5. The loop ends once
    /// the elapsed time reaches totalTime.
    /// </summary>
    IEnumerator BreathAnim()
    {
        yield return null;
        float time = 0f;
        isBreathing = true;
        while (time < totalTime)
        {
            float scalePercent = breathScaleCurve.Evaluate(time / totalTime);
            transform.localScale = Vector3.one * scalePercent;
            time += Time.deltaTime;
            yield return null;

        }
        isBreathing = false;
    }

    /// <summary>
    /// Same timing as BreathAnim, but it scales only the letter, using letterBreathScaleCurve; both
    /// coroutines share isBreathing.
    /// </summary>
    IEnumerator LetterBreathAnim()
    {
        yield return null;
        float time = 0f;
        isBreathing = true;
        while (time < totalTime)
        {
            float scalePercent = letterBreathScaleCurve.Evaluate(time / totalTime);
            letter.transform.localScale = Vector3.one * scalePercent;
            time += Time.deltaTime;
            yield return null;

        }
        isBreathing = false;
    }

    /// <summary>
    /// Each related cell is hit with HitSource.eNone.
    /// </summary>
    void CheckMatsPosWhenHit()
    {
        if (type == ToBeWippedType.eCollected)
        {
            for (int i = 0; i < relativeMatsPos.Count; ++i)
            {
                CellLayout.instance.cellButtons[relativeMatsPos[i]].OnHit(HitSource.eNone);
            }
        }
    }

    

    /// <summary>
    /// Notifies each active cover under saloon that a new collection was placed;
    /// GetComponentsInChildren without includeInactive skips inactive ones.
    /// </summary>
    void CheckMachinesWhenPutNew()
    {
        CoverageObjects[] coveringObjs = saloon.GetComponentsInChildren<CoverageObjects>();
        for (int i = 0; i < coveringObjs.Length; ++i)
        {
            coveringObjs[i].OnNewCollectionPut();
        }
    }
}
