/*
 * Holds one mail entry as a serializable record, and both constructors fill the same fields; they
 * differ only in whether receiveDate comes from AY_Utils.GetUtcDtSec() or from the caller.
 */
namespace RalbeVex.Public
{
    [System.Serializable]
    public class AY_MailData
    {
        public MailSource mailSource;
        public string mailType;
        public string mailId;
        /// <summary>
        /// Neither constructor sets mailStatus, effectiveDate or expiredDate, so they keep their
        /// zero defaults until assigned afterwards.
        /// </summary>
        public MailStatus mailStatus;
        public string title;
        public string message;
        public string actions;
        public int receiveDate;
        public int effectiveDate;
        public int expiredDate;

        public AY_MailData(MailSource _mailSource, string _mailType, string _mailId, string _title, string _message, string _actions)
        {
            mailSource = _mailSource;
            mailId = _mailId;
            mailType = _mailType;
            title = _title;
            message = _message;
            actions = _actions;

            // The receive time is stamped once, when the object is constructed.
            receiveDate = AY_Utils.GetUtcDtSec();
        }

        public AY_MailData(MailSource _mailSource, string _mailType, string _mailId, string _title, string _message, string _actions, int _receiveDate)
        {
            mailSource = _mailSource;
            mailId = _mailId;
            mailType = _mailType;
            title = _title;
            message = _message;
            actions = _actions;
            // The caller supplies the receive time instead of it being stamped at construction.
            receiveDate = _receiveDate;
        }
    }

}
