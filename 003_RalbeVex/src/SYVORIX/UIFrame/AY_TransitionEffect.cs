/*
 * Runs UI transitions between an outgoing object A and an incoming object B, either as DOTween
 * moves, scales and fades chosen by an "effect" string in a Hashtable of options, or by playing
 * named animations on IAY_ViewAnim components. Each public entry point packs its arguments into a
 * TransitionItem, gives it the next id, registers it in the static transDict and starts the
 * matching Do method. Those methods count finished tweens or animations in counters captured by
 * closures. Once every expected one has finished, they call the caller's callback with its
 * parameter and remove the item from transDict. All state is static, so the canvas cache, id
 * counter and dictionary are shared by every transition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace SYVORIX.UIFrame
{
    /// <summary>
    /// Every member is static, so creating an instance gives no separate state.
    /// </summary>
    public class AY_TransitionEffect
    {
        /// <summary>
        /// Record kept in transDict while a transition runs. reference is read only by DoTransit's
        /// single-object effects, where 2 animates B and any other value animates A;
        /// hideBAtBeginning is read only by the view-animation path.
        /// </summary>
        public class TransitionItem
        {
            public int id;
            public GameObject gameObjectA;
            public GameObject gameObjectB;
            public int completedCount;
            public string effectType;
            public Hashtable effectArgs;
            public Action<object> completeCallback;
            public object completeParam;
            public int reference;
            public bool hideBAtBeginning;
        }

        private static Canvas _canvas;

        /// <summary>
        /// Entries are removed only from the completion handlers, so an item whose tweens or
        /// animations never finish stays here.
        /// </summary>
        public static Dictionary<int, TransitionItem> transDict = new Dictionary<int, TransitionItem>();
        /// <summary>
        /// Seconds used when the options lack a "time" entry; it is shared, so changing it affects
        /// every later transition.
        /// </summary>
        public static float effectTimeDefault = 0.4f;
        private static int lastId = 0;

        public AY_TransitionEffect()
        {
        }

        /// <summary>
        /// Looks up the first Canvas above g on the first call and caches it; later calls return
        /// that same canvas whatever g is passed, until Unity reports it destroyed and the lookup
        /// runs again.
        /// </summary>
        private static Canvas GetCanvas(GameObject g)
        {
            if (_canvas == null)
                _canvas = g.GetComponentInParent<Canvas>();
            return _canvas;
        }

        /// <summary>
        /// Starts a tween-based transition; args must hold an "effect" entry, and the item stays in
        /// transDict until its tweens report completion.
        /// </summary>
        public static void Transit(GameObject goA, GameObject goB, int reference, Hashtable args, Action<object> onComplete = null, object onCompleteParam = null)
        {
            var item = new TransitionItem();
            item.gameObjectA = goA;
            item.gameObjectB = goB;
            item.reference = reference;
            item.effectArgs = args;
            item.completeCallback = onComplete;
            item.completeParam = onCompleteParam;

            item.id = GenrateId();

            transDict.Add(item.id, item);
            DoTransit(item);
        }

        /// <summary>
        /// use animation to transite
        /// </summary>
        public static void TransitWithViewAnim(GameObject goA, GameObject goB, bool hideBAtBeginning, Hashtable args, Action<object> onComplete = null, object onCompleteParam = null)
        {
            // Registers the item the same way as Transit, but the item drives named view
            // animations instead of tweens.
            var item = new TransitionItem();
            item.gameObjectA = goA;
            item.gameObjectB = goB;
            item.hideBAtBeginning = hideBAtBeginning;
            item.effectArgs = args;
            item.completeCallback = onComplete;
            item.completeParam = onCompleteParam;

            item.id = GenrateId();

            transDict.Add(item.id, item);
            DoTransitWithViewAnim(item);
        }

        /// <summary>
        /// Post-increment, so the first transition gets 0, the next 1, and so on.
        /// </summary>
        static int GenrateId()
        {
            return lastId++;
        }

        /// <summary>
        /// The "time" value is unboxed straight to float, so it must be stored as a float; a boxed
        /// double or int would throw InvalidCastException.
        /// </summary>
        static float GetDuration(Hashtable effectArgs)
        {
            float duration = effectTimeDefault;
            if (effectArgs.Contains("time"))
            {
                duration = (float)effectArgs["time"];
            }

            return duration;
        }

        /// <summary>
        /// Compares "easetype" case-insensitively, so "outquad" and "OutQuad" give the same result,
        /// and returns the matched name's position in the name list as the Ease. A string with no
        /// exact match that contains "custom" gives INTERNAL_Custom, which callers take as the cue
        /// to use "easecurve". Anything else, or a missing key, gives Linear.
        /// </summary>
        static Ease GetEase(Hashtable effectArgs)
        {
            if (effectArgs.Contains("easetype"))
            {
                string easeStr = effectArgs["easetype"].ToString();
                string[] names = Enum.GetNames(typeof(Ease));
                for (int n = 0; n < names.Length; n++)
                {
                    string name = names[n];
                    if (name.ToLower() == easeStr.ToLower())
                    {
                        return (Ease)n;
                    }
                }

                if (easeStr.ToLower().Contains("custom"))
                {
                    return Ease.INTERNAL_Custom;
                }
            }

            return Ease.Linear;
        }

        /// <summary>
        /// Matches substrings, so compound names such as "FromLeftFadeIn" also fade. FadeIn tweens
        /// alpha from 0 up to its current value, and FadeOut tweens it down to 0. Both take a fixed
        /// 0.3 seconds rather than the transition duration and add nothing to the completion count.
        /// </summary>
        static void FadeGameObject(GameObject go, string type, Ease ease)
        {
            if (type.Contains("FadeIn"))
            {
                go.GetCanvasGroup().DOFade(0f, 0.3f).SetEase(ease).From();

            }
            else if (type.Contains("FadeOut"))
            {
                go.GetCanvasGroup().DOFade(0f, 0.3f).SetEase(ease);
            }
        }

        /// <summary>
        /// Effects starting with "Slide" move both objects; every other effect animates a single
        /// object.
        /// </summary>
        static void DoTransit(TransitionItem item)
        {
            GameObject goA = item.gameObjectA;
            GameObject goB = item.gameObjectB;
            Hashtable args = item.effectArgs;
            string effect = args["effect"].ToString();

            // Captured by the completion closure: the callback runs and the item is removed when
            // the count reaches 2, so paths with one tween pre-count the missing completion.
            int cmplCount = 0;
            TweenCallback handleComplete = () =>
            {
                ++cmplCount;
                //actually, one of the two gameObjects is enough. but in order to be compatible other aspects, wait both of them.
                if (cmplCount >= 2)
                {
                    if (item.completeCallback != null)
                    {
                        item.completeCallback(item.completeParam);
                    }
                    transDict.Remove(item.id);
                }
            };

            // Slides and default distances use the size of the canvas found from B, so on a
            // 1080-wide canvas a horizontal slide covers 1080 units.
            Rect rect = GetCanvas(item.gameObjectB).GetComponent<RectTransform>().rect;

            float posToA = 0f, posToB = 0f;
            float duration = GetDuration(item.effectArgs);
            Ease ease = GetEase(item.effectArgs);
            // A missing key gives null from the Hashtable indexer; the curve is applied only when
            // GetEase returned INTERNAL_Custom.
            AnimationCurve easeCurve = (AnimationCurve)item.effectArgs["easecurve"];
            if (effect.StartsWith("Slide"))
            {
                // Without an outgoing view (a first screen) only B slides, so one completion is
                // counted up front, as for the single-object effects below.
                Vector3 posA = Vector3.zero;
                if (goA != null)
                {
                    posA = goA.transform.localPosition;
                }
                else
                {
                    cmplCount++;
                }
                // Example for "SlideToRight" on a 1080-wide canvas with both views at x 0: A moves
                // to 1080 while B, through From, starts at -1080 and returns to 0, so both travel
                // right together.
                if (effect.Contains("ToRight"))
                {
                    posToA = posA.x + rect.width;
                    posToB = goB.transform.localPosition.x - rect.width;
                }
                else if (effect.Contains("ToLeft"))
                {
                    posToA = posA.x - rect.width;
                    posToB = goB.transform.localPosition.x + rect.width;
                }
                else if (effect.Contains("ToTop"))
                {
                    posToA = posA.y + rect.height;
                    posToB = goB.transform.localPosition.y - rect.height;
                }
                else if (effect.Contains("ToBottom"))
                {
                    posToA = posA.y - rect.height;
                    posToB = goB.transform.localPosition.y + rect.height;
                }
                else if(effect.Contains("None"))
                {
                    // Both targets stay at their current x, so the tweens run for the full
                    // duration without moving anything and still deliver both completions.
                    posToA = posA.x;
                    posToB = goB.transform.localPosition.x;
                }

                if (goB != null)
                {
                    // Top and Bottom move on the y axis; every other slide, including None, moves
                    // on x.
                    if (effect.Contains("Top") || effect.Contains("Bottom"))
                    {
                        if (ease == Ease.INTERNAL_Custom)
                        {
                            if (goA != null)
                                goA.transform.DOLocalMoveY(posToA, duration).SetEase(easeCurve).OnComplete(handleComplete);
                            // From makes B start at posToB and end where it currently sits.
                            goB.transform.DOLocalMoveY(posToB, duration).SetEase(easeCurve).From().OnComplete(handleComplete);
                        }
                        else
                        {
                            if (goA != null)
                                goA.transform.DOLocalMoveY(posToA, duration).SetEase(ease).OnComplete(handleComplete);
                            goB.transform.DOLocalMoveY(posToB, duration).SetEase(ease).From().OnComplete(handleComplete);
                        }
                    }
                    else
                    {
                        if (ease == Ease.INTERNAL_Custom)
                        {
                            if (goA != null)
                                goA.transform.DOLocalMoveX(posToA, duration).SetEase(easeCurve).OnComplete(handleComplete);
                            goB.transform.DOLocalMoveX(posToB, duration).SetEase(easeCurve).From().OnComplete(handleComplete);
                        }
                        else
                        {
                            if (goA != null)
                                goA.transform.DOLocalMoveX(posToA, duration).SetEase(ease).OnComplete(handleComplete);
                            goB.transform.DOLocalMoveX(posToB, duration).SetEase(ease).From().OnComplete(handleComplete);
                        }
                    }
                }
            }
            else
            {
                GameObject targetGO = item.reference == 2 ? goB : goA;
                cmplCount++; // aniamtion only animate one object, always increase one completion

                // Only x and y of the starting position are kept, since the tweens move a single
                // axis.
                Vector2 posOri = targetGO.transform.localPosition;
                float posTo = 0f;
                float distance = 0f;
                // A missing or unparsable "distance" leaves 0, which means a full canvas width or
                // height. Negative values are made positive, so only the effect name sets the
                // direction.
                if (args.Contains("distance"))
                {
                    float.TryParse(args["distance"].ToString(), out distance);
                }
                distance = Mathf.Abs(distance);

                Tweener tweener = null;
                // From effects bring the target in from the offset position; To effects move it
                // away to that position.
                if (effect.StartsWith("From") || effect.StartsWith("To"))
                {
                    if (effect.Contains("Right"))
                    {
                        // Example "FromRightFadeIn" with distance 200 and the target at x 0: posTo
                        // is 200, and From slides the target from 200 back to 0 while it fades in.
                        posTo = distance == 0 ? posOri.x + rect.width : posOri.x + distance;
                    }
                    else if (effect.Contains("Left"))
                    {
                        posTo = distance == 0 ? posOri.x - rect.width : posOri.x - distance;
                    }
                    else if (effect.Contains("Top"))
                    {
                        posTo = distance == 0 ? posOri.y + rect.height : posOri.y + distance;
                    }
                    else if (effect.Contains("Bottom"))
                    {
                        posTo = distance == 0 ? posOri.y - rect.height : posOri.y - distance;
                    }

                    if (effect.Contains("Top") || effect.Contains("Bottom"))
                    {
                        if (ease == Ease.INTERNAL_Custom)
                        {
                            tweener = targetGO.transform.DOLocalMoveY(posTo, duration).SetEase(easeCurve);
                        }
                        else
                        {
                            tweener = targetGO.transform.DOLocalMoveY(posTo, duration).SetEase(ease);
                        }
                    }
                    else
                    {
                        if (ease == Ease.INTERNAL_Custom)
                        {
                            tweener = targetGO.transform.DOLocalMoveX(posTo, duration).SetEase(easeCurve);
                        }
                        else
                        {
                            tweener = targetGO.transform.DOLocalMoveX(posTo, duration).SetEase(ease);
                        }
                    }

                    // Turning the tween around after it is built makes it play from posTo to the
                    // current position.
                    if (effect.StartsWith("From"))
                    {
                        tweener.From();
                    }

                    FadeGameObject(targetGO, effect, ease);
                }
                else if (effect.StartsWith("ZoomOut"))
                {
                    // ZoomOut shrinks the target to a tenth of its size; ZoomIn below grows it
                    // from a tenth back to its current scale.
                    tweener = targetGO.transform.DOScale(new Vector2(0.1f, 0.1f), duration).SetEase(ease);
                    FadeGameObject(targetGO, effect, ease);
                }
                else if (effect.StartsWith("ZoomIn"))
                {
                    tweener = targetGO.transform.DOScale(new Vector2(0.1f, 0.1f), duration).SetEase(ease).From();
                    FadeGameObject(targetGO, effect, ease);
                }
                else if (effect == "FadeOut")
                {
                    // Exact matches only: plain fades use the full duration, unlike the fixed
                    // 0.3-second fades added to moves and zooms.
                    tweener = targetGO.GetCanvasGroup().DOFade(0f, duration).SetEase(ease);
                }
                else if (effect == "FadeIn")
                {
                    tweener = targetGO.GetCanvasGroup().DOFade(0f, duration).SetEase(ease).From();
                }

                // tweener is used unconditionally here, so the effect string must match one of the
                // branches above. This single completion plus the pre-counted one reaches 2.
                tweener.OnComplete(handleComplete);
            }
        }

        /// <summary>
        /// Plays "exitanim" on A and "enteranim" on B through their IAY_ViewAnim components,
        /// starting B once A's progress reaches 1 minus "blendingtime". With no A animation, B
        /// plays at once.
        /// </summary>
        static void DoTransitWithViewAnim(TransitionItem item)
        {
            Hashtable args = item.effectArgs;
            GameObject goA = item.gameObjectA;
            GameObject goB = item.gameObjectB;
            IAY_ViewAnim animA = null;
            IAY_ViewAnim animB = null;
            string animNameA = null;
            string animNameB = null;
            float animBlendingTime = 0f;
            int animCmplCount = 0;
            // An object counts as animated only when it has the component and a non-empty
            // animation name.
            Func<bool> HasAnimA = () =>
            {
                return animA != null && !string.IsNullOrEmpty(animNameA);
            };
            Func<bool> HasAnimB = () =>
            {
                return animB != null && !string.IsNullOrEmpty(animNameB);
            };
            // Recounts the expected animations on each call and finishes once that many have
            // completed; with none expected, the first call finishes.
            Action HandleComplete = () =>
            {

                int animCount = 0;
                if (HasAnimA())
                {
                    animCount++;
                }
                if (HasAnimB())
                {
                    animCount++;
                }

                if (animCmplCount >= animCount)
                {
                    if (item.completeCallback != null)
                    {
                        item.completeCallback(item.completeParam);
                    }
                    transDict.Remove(item.id);
                }
            };

            // Declared as null first so the lambda can refer to itself and unsubscribe after one
            // call, leaving no handler of a finished transition on the component's event.
            UnityEngine.Events.UnityAction<object> OnViewAnimAComplete = null;
            OnViewAnimAComplete = (object info) =>
            {
                animA.onComplete.RemoveListener(OnViewAnimAComplete);
                animCmplCount++;
                HandleComplete();
            };

            UnityEngine.Events.UnityAction<object> OnViewAnimBComplete = null;
            OnViewAnimBComplete = (object info) =>
            {
                animB.onComplete.RemoveListener(OnViewAnimBComplete);
                animCmplCount++;
                HandleComplete();
            };

            UnityEngine.Events.UnityAction<object> OnViewAnimAUpdate = null;
            OnViewAnimAUpdate = (object info) =>
            {
                // info must be a boxed float. With blendingtime 0.3, B is shown and started when A
                // reaches 0.7; with 0, only when A reaches 1.
                float progress = (float)info;
                if (progress >= 1f - animBlendingTime)
                {
                    // Removed on the first qualifying update, so B is revealed and started once.
                    animA.onUpdate.RemoveListener(OnViewAnimAUpdate);

                    if (goB != null)
                    {
                        //enable B view at the middle of animation to blending
                        goB.GetComponent<AY_View>().alpha = 1f;

                        // Without an enter animation, B is only made visible, and the transition
                        // completes on A's animation alone.
                        if (HasAnimB())
                        {
                            animB.onComplete.AddListener(OnViewAnimBComplete);
                            animB.Play(animNameB);
                        }
                    }
                }
            };

            if (goA != null)
            {
                animA = goA.GetComponent<IAY_ViewAnim>();
            }
            if (goB != null)
            {
                animB = goB.GetComponent<IAY_ViewAnim>();
            }
            if (args.ContainsKey("enteranim"))
            {
                animNameB = args["enteranim"].ToString();
            }
            if (args.ContainsKey("exitanim"))
            {
                animNameA = args["exitanim"].ToString();
            }
            // An unparsable value falls back to 0, meaning no overlap; values above 1 are capped,
            // so the threshold never falls below 0.
            if (args.ContainsKey("blendingtime"))
            {
                try
                {
                    animBlendingTime = float.Parse(args["blendingtime"].ToString());
                }
                catch
                {
                    animBlendingTime = 0f;
                }
            }
            animBlendingTime = Mathf.Min(animBlendingTime, 1f);//clamp to 1

            // With neither animation, the expected count is 0, so HandleComplete fires the
            // callback immediately.
            if (!HasAnimA() && !HasAnimB())
            {
                Debug.LogWarning("no found view animation definition.");

                HandleComplete();
            }
            else
            {
                if (HasAnimA())
                {
                    // Hiding B applies only when A animates, and B stays hidden until A's update
                    // threshold is reached.
                    if (item.hideBAtBeginning && goB != null)
                    {
                        goB.GetComponent<AY_View>().alpha = 0f;
                    }

                    animA.onComplete.AddListener(OnViewAnimAComplete);
                    animA.onUpdate.AddListener(OnViewAnimAUpdate);
                    animA.Play(animNameA);
                }
                else
                {
                    // Only B animates here, so HasAnimB guarantees that goB and animB are
                    // non-null; B is made visible before its enter animation starts.
                    goB.GetComponent<AY_View>().alpha = 1f;
                    animB.onComplete.AddListener(OnViewAnimBComplete);
                    animB.Play(animNameB);
                }
            }
        }
    }
}
