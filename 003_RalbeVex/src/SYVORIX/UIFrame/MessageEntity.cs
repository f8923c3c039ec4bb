namespace SYVORIX.UIFrame
{
    /// <summary>
    /// A message waiting to be shown. kind names the message prefab: kind "Common" is shown by
    /// "CommonMessage".
    /// </summary>
    public class MessageEntity
    {
        public string kind;
        public string msg;
        public string title;
        public object args;

        public MessageEntity(string kind, string msg, string title, object args)
        {
            this.kind = kind;
            this.msg = msg;
            this.title = title;
            this.args = args;
        }
    }
}
