/*
 * Plays UI animation timelines on a Unity object. Each named timeline holds time-stamped key
 * points, and each key point holds elements that either set a property at once or start a DOTween
 * tween on a target. Play looks up a timeline, captures start poses for offset-based elements
 * once, resets the shared running state and runs the first step. Update then advances running time
 * each frame and fires at most one due key point per frame, in array order. Parameter values start
 * as text: InitVars turns each expression into a stored value by substituting @variables and
 * evaluating arithmetic, and the tween and apply methods read those stored values back as numbers
 * or keywords.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using RalbeVex.Utils;

namespace SYVORIX.UIFrame
{
    /// <summary>
    /// Implements both the clip interface (Play by name) and the view-animation interface, so an
    /// AnimClip element in another instance's timeline can start a timeline here by name. Curves
    /// and timelines are serialized for the inspector; the other fields are runtime state.
    /// </summary>
    public class AY_ViewAnim : MonoBehaviour, IAY_AnimClip, IAY_ViewAnim
    {
        #region Parameters
        [SerializeField]
        CurveEntity[] m_Curves;
        /// <summary>
        /// Searched in order by Play and InitVarsPos; with duplicate names only the first timeline
        /// is reachable by name.
        /// </summary>
        [SerializeField]
        TimelineEntity[] m_Timelines;
        [SerializeField]
        bool m_staticValue = true;
        /// <summary>
        /// FindTransform iterates this directly to resolve relative paths, so it must be assigned
        /// before any path lookup runs.
        /// </summary>
        private Transform[] childrenTransform;
        /// <summary>
        /// Invoked with the timeline name once Update sees both the duration elapsed and every key
        /// point fired.
        /// </summary>
        private OnEffectEvent _onComplete = new OnEffectEvent();
        /// <summary>
        /// Invoked with the timeline name at the end of Play, after the first Update step, so it
        /// can come after onComplete for a timeline that finishes at once.
        /// </summary>
        private OnEffectEvent _onBegin = new OnEffectEvent();
        /// <summary>
        /// Invoked every playing frame with running time over duration, or 1 when duration is zero
        /// or less; the time is clamped only after this call, so the last value can pass 1.
        /// </summary>
        private OnEffectEvent _onUpdate = new OnEffectEvent();
        /// <summary>
        /// Null until the first Play of a timeline with key points; each Play replaces it, dropping
        /// the playback in progress while tweens it already started run on.
        /// </summary>
        private RunningInfo _runningInfo;
        /// <summary>
        /// Static, so one canvas is cached for every instance: the first found from any target is
        /// reused by all later bounds lookups.
        /// </summary>
        private static Canvas _canvas;
        private Dictionary<string, VarEntity> varDict = new Dictionary<string, VarEntity>();
        private ExpressionParser expParser = new ExpressionParser();
        /// <summary>
        /// Set by InitVarsPos after its single capture pass.
        /// </summary>
        private bool inited = false;
        #endregion

        /// <summary>
        /// Playback state of the current timeline, read and advanced by Update and exposed through
        /// runningInfo.
        /// </summary>
        public class RunningInfo
        {
            public float runningTime;
            public TimelineEntity timeline;
            public bool completed;
            public bool isPlaying;
            /// <summary>
            /// Index of the next key point to fire; it only increases, so key points fire strictly
            /// in array order.
            /// </summary>
            public int keyIndex;
            /// <summary>
            /// One flag per key point once Play sizes it; empty until then.
            /// </summary>
            public bool[] playedKeyPoints;

            public RunningInfo()
            {
                playedKeyPoints = new bool[0];
            }
        }

        [Serializable]
        public class CurveEntity
        {
            public string name;
            public AnimationCurve curve;
        }

        [Serializable]
        public class TimelineEntity
        {
            public string name;
            /// <summary>
            /// Seconds. Completion also waits for every key point, so a duration shorter than the
            /// last key point's time is in effect stretched to it.
            /// </summary>
            public float duration;
            public AnimKeyPoint[] keyPoints;
        }

        [Serializable]
        public class AnimKeyPoint
        {
            /// <summary>
            /// Seconds from the start of playback at which Update fires this key point.
            /// </summary>
            public float time;
            public float duration;
            public AnimElement[] animElements;
        }

        [Serializable]
        public class AnimElement
        {
            public string name;
            /// <summary>
            /// Matched case-sensitively against AnimType names in Update, RunTweens and
            /// ApplyProperties, but lowercased by InitVarsPos.
            /// </summary>
            public string type;
            public GameObject target;
            public AnimParam[] animParams;
            /// <summary>
            /// Set by InitVars when an x, y or z expression starts with # or contains @; the
            /// element's vector is then an offset added to the start pose captured in value.
            /// </summary>
            public bool refreshOnLoad;
            /// <summary>
            /// Start pose captured once by InitVarsPos for offset-based elements; stays zero
            /// otherwise.
            /// </summary>
            public Vector3 value = Vector3.zero;
        }

        [Serializable]
        public class AnimParam
        {
            public string name;
            /// <summary>
            /// Authored text; InitVars evaluates or copies it into value, which is all the playback
            /// code reads.
            /// </summary>
            public string valueExp;
            public string value;

            /// <summary>
            /// A failed parse returns 0, and parsing follows the current culture; the parameter is
            /// dereferenced, so callers must pass one that exists.
            /// </summary>
            public static float AsFloat(AnimParam param)
            {
                float re;
                float.TryParse(param.value, out re);
                return re;
            }

            public static int AsInt(AnimParam param)
            {
                int re;
                int.TryParse(param.value, out re);
                return re; 
            }

            /// <summary>
            /// Accepts true or false in any case; anything else, such as 1, gives false.
            /// </summary>
            public static bool AsBool(AnimParam param)
            {
                bool re;
                bool.TryParse(param.value, out re);
                return re;
            }
        }

        // internal type description
        public class AnimType
        {
            /// <summary>
            /// Compared with ==, so spelling and case must match exactly. Update sends the setter
            /// types (Active through Component) to ApplyProperties and every other type to
            /// RunTweens.
            /// </summary>
            public const string MOVE_TO = "MoveTo";
            public const string MOVE_FROM = "MoveFrom";
            public const string SCALE_TO = "ScaleTo";
            public const string SCALE_FROM = "ScaleFrom";
            public const string ROTATE_TO = "RotateTo";
            public const string ROTATE_FROM = "RotateFrom";
            public const string UGUI_FADE_TO = "UGUIFadeTo";
            public const string UGUI_FADE_FROM = "UGUIFadeFrom";
            public const string COLOR_TO = "ColorTo";
            public const string COLOR_FROM = "ColorFrom";
            public const string ACTIVE = "Active";
            public const string ALPHA = "Alpha";
            public const string POSITION = "Position";
            public const string SCALE = "Scale";
            public const string ROTATION = "Rotation";
            public const string COLOR = "Color";
            public const string PARTICLE = "Particle";
            public const string ANIM_CLIP = "AnimClip";
            public const string SOUND = "Sound";
            public const string DELAY = "Delay";
            public const string COMPONENT = "Component";
        }

        /// <summary>
        /// A named variable whose value string is what substitution inserts into expressions; the
        /// typed getters parse that string and give the type's default on failure.
        /// </summary>
        public class VarEntity
        {
            public string name;
            public VarType type;
            public string value;
            public string valueExp;
            
            public float AsFloat
            {
                get
                {
                    float re;
                    float.TryParse(value, out re);
                    return re;
                }
            }

            public int AsInt
            {
                get
                {
                    int re;
                    int.TryParse(value, out re);
                    return re;
                }
            }

            public bool AsBool
            {
                get
                {
                    bool re;
                    bool.TryParse(value, out re);
                    return re;
                }
            }
         }

        /// <summary>
        /// Order matters: ConvertVarType maps a name to its index here.
        /// </summary>
        public enum VarType
        {
            Int,
            Float,
            String,
            Bool
        }

        #region Public Methods
        public OnEffectEvent onComplete
        {
            get
            {
                return _onComplete;
            }
        }

        public OnEffectEvent onBegin
        {
            get
            {
                return _onBegin;
            }
        }

        public OnEffectEvent onUpdate
        {
            get
            {
                return _onUpdate;
            }
        }

        /// <summary>
        /// Returns the live object, so callers see, and can change, the same state Update uses.
        /// </summary>
        public RunningInfo runningInfo
        {
            get
            {
                return _runningInfo;
            }
        }

        // init the variables
        public void InitVars()
        {
            // Works in two passes. First, each variable whose expression starts with @ and names a
            // path and property has its value reset to 0 for posX or posY. Then every parameter of
            // every element gets its value from its expression. A variable's valueExp must be
            // non-empty, since its first character is taken with Substring.
            foreach(string varName in varDict.Keys)
            {
                VarEntity varEnt = varDict[varName];
                string valueExp = varEnt.valueExp;
                if (valueExp.Substring(0, 1) == "@")
                {
                    valueExp = valueExp.Substring(1, valueExp.Length - 1);
                    // Splitting on the characters - and > turns path->posX into path and posX; a
                    // path that itself contains - or > splits further.
                    string[] toks = valueExp.Split(new char[] { '-', '>' }, StringSplitOptions.RemoveEmptyEntries);
                    Transform t = FindTransform(toks[0]);
                    if (toks[1] == "posX")
                    {
                        varEnt.value = "0";
                    }
                    else if (toks[1] == "posY")
                    {
                        varEnt.value = "0";
                    }
                }
            }

            foreach(TimelineEntity tim in m_Timelines)
            {
                foreach(AnimKeyPoint keyPoint in tim.keyPoints)
                {
                    foreach(AnimElement elem in keyPoint.animElements)
                    {
                        foreach(AnimParam param in elem.animParams)
                        {
                            // Active elements keep their text as is, so ApplyProperties can read
                            // it as a bool.
                            if (elem.type != "Active")
                            {
                                string paramName = param.name.ToLower();

                                // For position-like axes, # or @ marks the element as
                                // offset-based, and the screen-edge keywords sl, sr, st and sb
                                // stay literal for GetVector3FromParams; anything else is
                                // evaluated. For example #-30 sets refreshOnLoad and stores -30,
                                // and plain 40 stores 40.
                                if (paramName == "x" || paramName == "y" || paramName == "z")
                                {
                                    string valueExp = param.valueExp;
                                    if (valueExp.StartsWith("#"))
                                    {
                                        elem.refreshOnLoad = true;
                                        string str = valueExp.Substring(1, valueExp.Length - 1);
                                        if (str == "sl" || str == "sr" || str == "st" || str == "sb")
                                        {
                                            param.value = str;
                                        }
                                        else
                                        {
                                            // EvalExpression returns a float, so the stored value
                                            // is that float's default string form.
                                            param.value = EvalExpression(str).ToString();
                                        }
                                    } else if (valueExp.Contains("@"))
                                    {
                                        // An @ anywhere also makes the element offset-based;
                                        // EvalExpression substitutes the variable first.
                                        elem.refreshOnLoad = true;
                                        param.value = EvalExpression(param.valueExp).ToString();
                                    } else if (valueExp == "sl" ||valueExp == "sr" || valueExp == "st" || valueExp == "sb")
                                    {
                                        param.value = valueExp;
                                    } else
                                    {
                                        param.value = EvalExpression(param.valueExp).ToString();
                                    }
                                } else if (paramName == "time" || paramName == "alpha" || paramName == "value" ||
                                    paramName == "r" || paramName == "g" || paramName == "b" || paramName == "a")
                                {
                                    // Duration, alpha and colour channels are evaluated to
                                    // numbers.
                                    param.value = EvalExpression(param.valueExp).ToString();
                                } else // other parameter key values
                                {
                                    // Other parameters, such as easetype, action or componentName,
                                    // are copied as text.
                                    param.value = param.valueExp;
                                }
                            } else
                            {
                                param.value = param.valueExp;
                            }
                        }
                    }
                }
            }
        }      

        /// <summary>
        /// Strips a leading lowercase ease and parses the rest case-insensitively as a DOTween
        /// Ease, so easeOutQuad and outquad both give Ease.OutQuad. An unknown name logs an error
        /// and returns Ease.Unset, which RunTweens treats as no ease override.
        /// </summary>
        private Ease ConvertEaseType(string name)
        {
            if (name.StartsWith("ease"))
            {
                name = name.Substring(4);
            }

            try
            {
                return (Ease)Enum.Parse(typeof(Ease), name, true);
            }
            catch
            {
                Debug.LogError("Ease " + name + " not exists!");
            }

            return Ease.Unset;
        }

        /// <summary>
        /// Linear search; returns null when no name matches, and RunTweens then leaves the tween's
        /// default ease.
        /// </summary>
        private AnimationCurve GetAnimCurve(string name)
        {
            AnimationCurve curve = null;
            for(int i=0;i<m_Curves.Length;i++)
            {
                if(m_Curves[i].name == name)
                {
                    curve = m_Curves[i].curve;
                    break;
                }
            }

            return curve;
        }

        private string ReplaceVars(string str)
        {
            // The lookbehind on @ and a lazy match up to an operator or end capture the bare name,
            // without the @.
            Regex reg = new Regex(@"(?<=(@))[.\s\S]*?(?=(\+|\-|\*|\/|$))", RegexOptions.IgnoreCase | RegexOptions.Multiline);

            string re = str;
            while (re.Contains("@"))
            {
                string varName = reg.Match(re).Value;
                Regex repl = new Regex("@" + varName);
                if (varDict.ContainsKey(varName))
                {
                    re = repl.Replace(re, varDict[varName].value);
                } else
                {
                    re = repl.Replace(re, "0");
                }
            }

            return re;
        }

        private float EvalExpression(string expStr)
        {
            float value = 0;
            if (string.IsNullOrEmpty(expStr))
            {
                return value;
            }

            if (expStr.Substring(0, 1) == "{" && expStr.Substring(expStr.Length - 1, 1) == "}")
            {
                expStr = expStr.Substring(1, expStr.Length - 2);
            }

            // replace vars
            if (expStr.Contains("@"))
            {
                expStr = ReplaceVars(expStr);
            }

            // The character class includes digits, so any text with a digit, letter, underscore,
            // bracket or operator goes to the expression parser; only text with none of these
            // reaches float.TryParse.
            if (new Regex(@"(?i)[+\-*/()_A-Z0-9]").IsMatch(expStr)) // eval exp
            {
                Expression exp = expParser.EvaluateExpression(expStr);
                // The parser's result is narrowed to float.
                value = (float)exp.Value;
            } else // got number directly
            {
                float.TryParse(expStr, out value); 
            }

            return value;
        }

        /// <summary>
        /// Walks up from trans, prepending parent names until it reaches this component's
        /// transform, which is left out: for Root/Panel/Button with this on Root, the path is
        /// Panel/Button. For this transform itself the result is just its own name; for a transform
        /// outside the hierarchy the walk runs to the scene root and includes every name.
        /// </summary>
        private string RetrievePath(Transform trans)
        {
            Transform target = trans;
            string path = target.name;

            while (target.parent != null && target != this.transform)
            {
                target = target.parent;
                if (target != this.transform)
                {
                    path = target.name + "/" + path;
                }
            }

            return path;
        }

        /// <summary>
        /// The path / means this transform. Any other path is compared with RetrievePath of each
        /// cached child; the first match wins, and null is returned when none matches.
        /// </summary>
        private Transform FindTransform(string path)
        {
            if(path == "/")
            {
                return this.transform;
            }
            
            Transform re = null;
            foreach (Transform each in childrenTransform)
            {
                if (RetrievePath(each) == path)
                {
                    re = each;
                    break;
                }
            }

            return re;
        }

        /// <summary>
        /// Builds the target vector for move, scale, rotate and position elements from the x, y and
        /// z parameters. A plain element starts from the target's current local value, so a missing
        /// axis keeps its current value. An offset-based element starts from zero and has the
        /// captured start pose added at the end. For example, with captured (100,50,0), x stored as
        /// -30 and no y, the result is (70,50,0).
        /// </summary>
        private Vector3 GetVector3FromParams(AnimElement animElem)
        {
            Vector3 re = Vector3.zero;
            string typeName = animElem.type;

            if (!animElem.refreshOnLoad)
            {
                if (typeName.StartsWith("Move"))
                {
                    re = animElem.target.transform.localPosition;
                }
                else if (typeName.StartsWith("Scale"))
                {
                    re = animElem.target.transform.localScale;
                }
                else if (typeName.StartsWith("Rotate"))
                {
                    re = animElem.target.transform.localRotation.eulerAngles;
                }
                else if (typeName.StartsWith("Position"))
                {
                    re = animElem.target.transform.localPosition;
                }
            }

            AnimParam xParam = GetAnimParam(animElem, "x");
            AnimParam yParam = GetAnimParam(animElem, "y");
            AnimParam zParam = GetAnimParam(animElem, "z");

            // Unlike y and z, x is skipped when its value is empty; an empty y or z parses to 0.
            if (xParam != null && xParam.value != string.Empty)
            {
                if (xParam.value == "sl")
                {
                    if (animElem.refreshOnLoad)
                    {
                        // Offset-based sl lands a full canvas width left of the captured start.
                        re.x = -GetBoundsFromCanvas(animElem).width;
                    }
                    else
                    {
                        var trans = animElem.target.GetComponent<RectTransform>();
                        // Half the canvas width plus the part of the element right of its pivot.
                        // Canvas width 1920, element width 200 and pivot 0.5 give -960 - 100 =
                        // -1060, which puts the element's right edge at the canvas's left edge
                        // when its parent is centred on the canvas.
                        re.x = -GetBoundsFromCanvas(animElem).width / 2 - (1 - trans.pivot.x) * trans.sizeDelta.x;
                    }
                }
                else if (xParam.value == "sr")
                {
                    if (animElem.refreshOnLoad)
                    {
                        re.x = GetBoundsFromCanvas(animElem).width;
                    }
                    else
                    {
                        var trans = animElem.target.GetComponent<RectTransform>();
                        // Mirror of sl: half the width plus the part left of the pivot, which puts
                        // the left edge at the canvas's right edge.
                        re.x = GetBoundsFromCanvas(animElem).width / 2 + trans.pivot.x * trans.sizeDelta.x;
                    }
                }
                else
                {
                    re.x = AnimParam.AsFloat(xParam);
                }
            }

            if (yParam != null)
            {
                if (yParam.value == "st")
                {
                    if (animElem.refreshOnLoad)
                    {
                        re.y = GetBoundsFromCanvas(animElem).height;
                    }
                    else
                    {
                        var trans = animElem.target.GetComponent<RectTransform>();
                        // st and sb do the same vertically, using height and pivot.y.
                        re.y = GetBoundsFromCanvas(animElem).height / 2 + trans.pivot.y * trans.sizeDelta.y;
                    }
                }
                else if (yParam.value == "sb")
                {
                    if (animElem.refreshOnLoad)
                    {
                        re.y = -GetBoundsFromCanvas(animElem).height;
                    }
                    else
                    {
                        var trans = animElem.target.GetComponent<RectTransform>();
                        re.y = -GetBoundsFromCanvas(animElem).height / 2 - (1- trans.pivot.y) * trans.sizeDelta.y;
                    }
                }
                else
                {
                    re.y = AnimParam.AsFloat(yParam);
                }
            }

            if (zParam != null)
            {
                re.z = AnimParam.AsFloat(zParam);
            }

            if (animElem.refreshOnLoad)
            {
                // Offset-based elements turn their offset into an absolute value using the pose
                // captured by InitVarsPos.
                return re + animElem.value;
            }

            return re;
        }

        /// <summary>
        /// Caches the first Canvas found among g's ancestors; if none is found, the cache stays
        /// null and the search repeats on the next call.
        /// </summary>
        private static Canvas GetCanvas(GameObject g)
        {
            if (_canvas == null)
            {
                _canvas = g.GetComponentInParent<Canvas>();
            }

            return _canvas;
        }

        private Rect GetBoundsFromCanvas(AnimElement elem)
        {
            // The rect of the cached canvas, whose width and height drive the screen-edge
            // keywords.
            return GetCanvas(elem.target).GetComponent<RectTransform>().rect;
        }

        /// <summary>
        /// The graphic's colour with the given channels replaced; the graphic itself is left as
        /// it is, so the tweens run between its colour and this one.
        /// </summary>
        private Color GetColorFromParams(AnimElement animElem, Graphic graphic)
        {
            // Starting from the current colour lets channels without a parameter keep their
            // values; given values are used as they are, so 255 is not scaled to 1.
            Color re = graphic.color;

            AnimParam rParam = GetAnimParam(animElem, "r");
            AnimParam gParam = GetAnimParam(animElem, "g");
            AnimParam bParam = GetAnimParam(animElem, "b");
            AnimParam aParam = GetAnimParam(animElem, "a");

            if (rParam != null)
            {
                re.r = AnimParam.AsFloat(rParam);
            }
            if (gParam != null)
            {
                re.g = AnimParam.AsFloat(gParam);
            }
            if (bParam != null)
            {
                re.b = AnimParam.AsFloat(bParam);
            }
            if (aParam != null)
            {
                re.a = AnimParam.AsFloat(aParam);
            }

            return re;
        }

        /// <summary>
        /// Fades a Graphic when component is image or text in any case, and otherwise the target's
        /// canvas group from GetCanvasGroup. The target alpha comes from alpha, falling back to
        /// value; with neither, the method returns null and no tween starts.
        /// </summary>
        private Tweener RunFadeTweens(AnimElement animElem)
        {
            AnimParam componentName = GetAnimParam(animElem, "component");
            AnimParam alphaParam = GetAnimParam(animElem, "alpha");

            if (alphaParam == null)
            {
                alphaParam = GetAnimParam(animElem, "value");
            }
            if (alphaParam == null)
            {
                return null;
            }

            // AsFloat dereferences the time parameter, so fade elements need one.
            float time = AnimParam.AsFloat(GetAnimParam(animElem, "time"));
            Tweener re = null;

            float targetAlpha = AnimParam.AsFloat(alphaParam);

            if (componentName != null)
            {
                switch (componentName.value.ToLower())
                {
                    case "image":
                    case "text":
                        re = animElem.target.GetComponent<Graphic>().DOFade(targetAlpha, time);
                        break;
                }
            }
            else
            {
                re = animElem.target.GetCanvasGroup().DOFade(targetAlpha, time);
            }
            if (animElem.type == AnimType.UGUI_FADE_FROM)
            {
                // From makes the tween start at the given alpha and return to the current one.
                re = re.From();
            }

            return re;
        }

        private void RunTweens(AnimElement animElem)
        {
            AnimationCurve animCurve = null;
            Ease animEaseType = Ease.Unset;

            foreach (AnimParam param in animElem.animParams)
            {
                // The name must be exactly easetype; when several are given, the last one wins.
                if (param.name == "easetype")
                {
                    if (param.value.StartsWith("@"))
                    {
                        animCurve = GetAnimCurve(param.value.Substring(1, param.value.Length - 1));
                    }
                    else
                    {
                        animEaseType = ConvertEaseType(param.value);
                    }
                }
            }

            // A time parameter must exist, since AsFloat dereferences it.
            float time = AnimParam.AsFloat(GetAnimParam(animElem, "time"));
            
            Tweener animTween = null;

            if (animElem.type == AnimType.MOVE_TO)
            {
                Vector3 targetPos = GetVector3FromParams(animElem);
                animTween = animElem.target.transform.DOLocalMove(targetPos, time);
            }
            else if (animElem.type == AnimType.MOVE_FROM)
            {
                Vector3 targetPos = GetVector3FromParams(animElem);
                // From variants tween from the computed vector back to the current value.
                animTween = animElem.target.transform.DOLocalMove(targetPos, time).From();
            }
            else if (animElem.type == AnimType.SCALE_TO)
            {
                Vector3 target = GetVector3FromParams(animElem);
                animTween = animElem.target.transform.DOScale(target, time);

            }
            else if (animElem.type == AnimType.SCALE_FROM)
            {
                Vector3 targetScale = GetVector3FromParams(animElem);
                animTween = animElem.target.transform.DOScale(targetScale, time).From();
            }
            else if (animElem.type == AnimType.ROTATE_TO)
            {
                Vector3 target = GetVector3FromParams(animElem);
                animTween = animElem.target.transform.DOLocalRotate(target, time);
            }
            else if (animElem.type == AnimType.ROTATE_FROM)
            {
                Vector3 target = GetVector3FromParams(animElem);
                animTween = animElem.target.transform.DOLocalRotate(target, time).From();
            }
            else if (animElem.type == AnimType.UGUI_FADE_TO)
            {
                animTween = RunFadeTweens(animElem);
            }
            else if (animElem.type == AnimType.UGUI_FADE_FROM)
            {
                animTween = RunFadeTweens(animElem);
            }
            else if (animElem.type == AnimType.COLOR_TO)
            {
                Graphic g = animElem.target.GetComponent<Graphic>();
                if (g != null)
                {
                    Color targetColor = GetColorFromParams(animElem, g);
                    // DOColor tweens all four channels, so alpha changes too when an a parameter
                    // is given.
                    animTween = g.DOColor(targetColor, time);
                }
            }
            else if (animElem.type == AnimType.COLOR_FROM)
            {
                Graphic g = animElem.target.GetComponent<Graphic>();
                if (g != null)
                {
                    Color targetColor = GetColorFromParams(animElem, g);
                    animTween = g.DOColor(targetColor, time).From();
                }
            }

            if (animTween == null)
            {
                return;
            }

            // set animation curve
            if (animCurve != null)
            {
                animTween.SetEase(animCurve);
            }
            else if (animEaseType != Ease.Unset)
            {
                animTween.SetEase(animEaseType);
            }
        }

        /// <summary>
        /// Applies instant element types directly to the target when their key point fires. Delay
        /// has no branch here, so a Delay element does nothing by itself; the key point's time is
        /// what waits.
        /// </summary>
        private void ApplyProperties(AnimElement elem)
        {
            if (elem.type == AnimType.ACTIVE)
            {
                elem.target.SetActive(AnimParam.AsBool(GetAnimParam(elem, "value")));
            }
            else if (elem.type == AnimType.ALPHA)
            {
                CanvasGroup cg = elem.target.GetComponent<CanvasGroup>();

                if (cg == null)
                {
                    // A missing CanvasGroup is added, so Alpha works on any target.
                    cg = elem.target.AddComponent<CanvasGroup>();
                }

                cg.alpha = AnimParam.AsFloat(GetAnimParam(elem, "value"));
            }
            else if (elem.type == AnimType.POSITION)
            {
                Vector3 value = GetVector3FromParams(elem);
                elem.target.transform.localPosition = value;
            }
            else if (elem.type == AnimType.ROTATION)
            {
                Vector3 value = GetVector3FromParams(elem);
                elem.target.transform.localRotation = Quaternion.Euler(value);
            }
            else if (elem.type == AnimType.SCALE)
            {
                Vector3 value = GetVector3FromParams(elem);
                elem.target.transform.localScale = value;
            }
            else if (elem.type == AnimType.COLOR)
            {
                Graphic g = elem.target.GetComponent<Graphic>();
                if (g != null)
                {
                    Color value = GetColorFromParams(elem, g);
                    g.color = value;
                }
            }
            else if (elem.type == AnimType.PARTICLE)
            {
                // action is required, since it is read without a null check.
                string action = GetAnimParam(elem, "action").value.ToLower();
                AnimParam stopOnCompleteP = GetAnimParam(elem, "stopOnComplete");

                ParticleSystem particle = elem.target.GetComponent<ParticleSystem>();
                if (particle != null)
                {
                    if (action == "play")
                    {
                        // The object is activated and time reset to 0 first, so play restarts from
                        // the beginning even after an earlier stop deactivated it.
                        elem.target.SetActive(true);
                        particle.time = 0;
                        particle.Play();
                        // Stopping at the end is the default; only an explicit false
                        // stopOnComplete keeps the particle running.
                        if (stopOnCompleteP == null || AnimParam.AsBool(stopOnCompleteP))
                        {
                            StartCoroutine(StopParticleOnComplete(particle));
                        }
                    }
                    else if (action == "stop")
                    {
                        particle.Stop();

                        particle.gameObject.SetActive(false);
                    }
                }
            } else if (elem.type == AnimType.ANIM_CLIP)
            {
                string action = GetAnimParam(elem, "action").value.ToLower();
                // Every component on the target that implements the clip interface is told to
                // play, including any instance of this class; with no animName parameter, each
                // gets null.
                IAY_AnimClip[] Anims = elem.target.GetComponents<IAY_AnimClip>();
                if (Anims != null)
                {
                    for (int j = 0; j < Anims.Length; j++)
                    {
                        AnimParam clipName = GetAnimParam(elem, "animName");
                        string animName = clipName != null ? clipName.value : null;
                        Anims[j].Play(animName);
                    }
                }
            } else if (elem.type == AnimType.SOUND)
            {
                string action = GetAnimParam(elem, "action").value.ToLower();

                if (action == "play")
                {
                    // Both name and action parameters must exist.
                    AudioHelper.PlaySound(GetAnimParam(elem, "name").value, string.Empty);
                }
            } else if (elem.type == AnimType.COMPONENT)
            {
                AnimParam nameParam = GetAnimParam(elem, "componentName");
                if (nameParam == null)
                {
                    return;
                }

                Behaviour com = GetBehaviourFromTarget(elem.target, nameParam.value);
                if(com == null)
                {
                    return;
                }

                // enabled is compared case-insensitively; any text other than true or false leaves
                // the component as it is.
                string enableP = GetAnimParam(elem, "enabled").value;

                if (enableP.ToLower() == "true")
                {
                    com.enabled = true;
                } else if (enableP.ToLower() == "false")
                {
                    com.enabled = false;
                }
            }
        }

        /// <summary>
        /// Matches by the component's string form, which Unity writes as the object name followed
        /// by the type name in parentheses. For Panel (UnityEngine.UI.Image), both Image and
        /// UnityEngine.UI.Image match, and Image would also match a RawImage. The first behaviour
        /// in component order that matches wins.
        /// </summary>
        private Behaviour GetBehaviourFromTarget(GameObject gameObject, string name)
        {
            var behaviours = gameObject.GetComponents(typeof(Behaviour));
            
            for(int i=0;i<behaviours.Length;i++)
            {
                if(behaviours[i].ToString().EndsWith(name + ")"))
                {
                    return behaviours[i] as Behaviour;
                }
            }

            return null;
        }

        private IEnumerator StopParticleOnComplete(ParticleSystem particle)
        {
            // Waits the system's duration plus its start lifetime, so 2 s plus 1.5 s gives 3.5 s,
            // then stops and deactivates it; looping systems are stopped too.
            yield return new WaitForSeconds(particle.duration + particle.startLifetime);
            particle.Stop();
            particle.gameObject.SetActive(false);
        }

        /// <summary>
        /// Adds the frame time, fires the next key point when its time is reached, reports
        /// progress, then checks for completion. Only the key point at keyIndex is checked, and the
        /// index advances at most once per frame, so key points must be ordered by time. Several
        /// that fall due together fire on consecutive frames.
        /// </summary>
        protected void Update()
        {
            if (_runningInfo != null && _runningInfo.isPlaying)
            {
                TimelineEntity tl = _runningInfo.timeline;
                _runningInfo.runningTime += Time.deltaTime;

                if (_runningInfo.keyIndex <= tl.keyPoints.Length - 1)
                {
                    AnimKeyPoint keyPoint = tl.keyPoints[_runningInfo.keyIndex];

                    if (!_runningInfo.playedKeyPoints[_runningInfo.keyIndex])
                    {
                        if (_runningInfo.runningTime >= keyPoint.time)
                        {
                            AnimElement[] elems = tl.keyPoints[_runningInfo.keyIndex].animElements;
                            foreach (AnimElement elem in elems)
                            {
                                // Instant types go to ApplyProperties; any other type, including
                                // unknown ones, goes to RunTweens, where an unknown type starts
                                // nothing.
                                if (elem.type == AnimType.ACTIVE
                                    || elem.type == AnimType.ALPHA
                                    || elem.type == AnimType.COLOR
                                    || elem.type == AnimType.POSITION
                                    || elem.type == AnimType.SCALE
                                    || elem.type == AnimType.ROTATION
                                    || elem.type == AnimType.PARTICLE
                                    || elem.type == AnimType.ANIM_CLIP
                                    || elem.type == AnimType.SOUND
                                    || elem.type == AnimType.DELAY
                                    || elem.type == AnimType.COMPONENT
                                    )
                                {
                                    ApplyProperties(elem);
                                }
                                else
                                {
                                    RunTweens(elem);
                                }
                            }

                            _runningInfo.playedKeyPoints[_runningInfo.keyIndex] = true;
                            _runningInfo.keyIndex++;
                        }
                    }
                }

                if (tl.duration <= 0)
                {
                    _onUpdate.Invoke(1f);
                }
                else
                {
                    _onUpdate.Invoke(_runningInfo.runningTime / tl.duration);
                }

                // Completion needs both the duration elapsed and every key point fired; tweens
                // started by late key points may still be running. Time is clamped so runningInfo
                // reads exactly the end.
                if (runningInfo.runningTime >= tl.duration && runningInfo.keyIndex >= tl.keyPoints.Length)
                {
                    _runningInfo.runningTime = tl.duration;
                    _runningInfo.isPlaying = false;
                    _runningInfo.completed = true;
                    _onComplete.Invoke(tl.name);
                }
            }
        }

        /// <summary>
        /// Exact, case-sensitive name match; returns the first parameter with that name, or null.
        /// </summary>
        private AnimParam GetAnimParam(AnimElement animElem, string name)
        {
            AnimParam re = null;

            foreach (AnimParam param in animElem.animParams)
            {
                if (param.name == name)
                {
                    re = param;
                    break;
                }
            }

            return re;
        }

        /// <summary>
        /// Returns the first timeline with that exact name, or null.
        /// </summary>
        private TimelineEntity GetTimeline(string name)
        {
            TimelineEntity re = null;
            foreach (TimelineEntity tl in m_Timelines)
            {
                if (tl.name == name)
                {
                    re = tl;
                    break;
                }
            }

            return re;
        }

        public void Play(string animName)
        {
            // An unknown name returns without raising any event.
            TimelineEntity timeline = GetTimeline(animName);

            if (timeline == null)
            {
                return;
            }

            // Start poses are captured before the key point check, so even an empty timeline
            // triggers the one-time capture; an empty timeline then returns without starting or
            // raising events.
            InitVarsPos();

            if (timeline.keyPoints.Length < 1)
            {
                return;
            }

            _runningInfo = new RunningInfo();
            _runningInfo.timeline = timeline;
            _runningInfo.runningTime = 0;
            _runningInfo.playedKeyPoints = new bool[timeline.keyPoints.Length];
            _runningInfo.keyIndex = 0;
            _runningInfo.isPlaying = true;
            _runningInfo.completed = false;

            // Running one step now lets key points at time 0 fire this frame. Since Update adds
            // Time.deltaTime, running time starts at one frame's delta, not 0. With duration 0 and
            // one key point at 0, the timeline completes here, so onComplete fires before onBegin.
            Update();

            _onBegin.Invoke(timeline.name);
        }

        /// <summary>
        /// Captures the current local pose of each offset-based element across all timelines, once
        /// per component. Later calls return at once, so poses changed after the first Play are not
        /// recaptured. Types are matched by lowercased substring; colour and other types capture
        /// nothing and keep a zero value.
        /// </summary>
        private void InitVarsPos()
        {
            if (inited)
                return;

            for (int i = 0; i < m_Timelines.Length; i++)
            {
                TimelineEntity tl = m_Timelines[i];

                foreach (AnimKeyPoint keyPoint in tl.keyPoints)
                {
                    foreach (AnimElement element in keyPoint.animElements)
                    {
                        if (element.refreshOnLoad)
                        {
                            string eType = element.type.ToLower();
                            if (eType.Contains("move") || eType.Contains("position"))
                            {
                                element.value = element.target.transform.localPosition;
                            }
                            else if (eType.Contains("scale"))
                            {
                                element.value = element.target.transform.localScale;
                            }
                            else if (eType.Contains("rotate") || eType.Contains("rotation"))
                            {
                                // Local angles are captured, as rotation tweens and Rotation
                                // elements act on local rotation.
                                element.value = element.target.transform.localRotation.eulerAngles;
                            }
                        }
                    }
                }
            }
            inited = true;
        }
        #endregion

        /// <summary>
        /// Matches the text case-insensitively against the enum names and returns that index; with
        /// no match, the result is (VarType)-1, which is none of the named values.
        /// </summary>
        private VarType ConvertVarType(string typeStr)
        {          
            string[] names = Enum.GetNames(typeof(VarType));
            int res = -1;
            for(int i=0;i<names.Length;i++)
            {
                if(names[i].ToLower() == typeStr.ToLower())
                {
                    res = i;
                    break;
                }
            }

            return (VarType)res;
        }
    }
}
