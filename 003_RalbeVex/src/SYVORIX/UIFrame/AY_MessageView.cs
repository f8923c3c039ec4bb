/*
 * Declares string-based animation event types and a floating message view. The view exposes
 * completion and update events, Hint and Coin kind constants, and an empty virtual Show.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace SYVORIX.UIFrame
{
    public class AY_MsgAnimEvent : UnityEvent<string> { }
    public class AY_MsgAnimUpdateEvent : UnityEvent<string, float> { }
    /// <summary>
    /// 浮动消息
    /// </summary>
    public class AY_MessageView : AY_View, IAY_MessageView
    {
        public const string KIND_HINT = "Hint";
        public const string KIND_COIN = "Coin";
        /// <summary>
        /// Each event is created once per view and exposed through a getter only, so every listener
        /// attaches to the same instance.
        /// </summary>
        private AY_MsgAnimEvent _onComplete = new AY_MsgAnimEvent();
        public AY_MsgAnimEvent onAnimComplete { get { return _onComplete; } }

        private AY_MsgAnimUpdateEvent _onUpdate = new AY_MsgAnimUpdateEvent();
        public AY_MsgAnimUpdateEvent onAnimUpdate { get { return _onUpdate; } }

        public virtual void Show(string msg, string title = null,object args = null)
        {
        }
    }
}
