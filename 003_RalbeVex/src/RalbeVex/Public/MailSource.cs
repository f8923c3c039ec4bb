using System;

namespace RalbeVex.Public
{
    /// <summary>
    /// 邮件来源
    /// </summary>
    [Serializable]
    public enum MailSource
    {
        /// <summary>
        /// Values are implicitly 0, 1, 2; reordering changes the serialized numbers.
        /// </summary>
        Local,              //本地
        Remote,             //远程
        MonthCard,          //月卡
    }
}
