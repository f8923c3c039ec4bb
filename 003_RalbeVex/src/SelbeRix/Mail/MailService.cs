// The SDK's mail service. The mail server is not part of the game: the inbox is the one AY_Mail
// keeps in ay_maildatas.json under the app's data folder (local mail from Data/mail_datas and
// month-card mail), and remote mail reaches it only through AY_Mail.UpdateRemoteMail.
using System.Collections.Generic;
using RalbeVex.Public;

namespace SelbeRix.Mail
{
    public static class MailService
    {
        private static IMailDelegate mailDelegate;

        /// <summary>
        /// The delegate is told each time AY_Mail reports new mail, from the inbox's start on.
        /// </summary>
        public static void Init(IMailDelegate mailDelegate)
        {
            MailService.mailDelegate = mailDelegate;
            AY_EventDispatcher.Instance.AddListener(AY_Mail.EVENT_RECEIVE_MAIL, OnReceiveMail);
            AY_Mail.Init();
        }

        public static List<AY_MailData> GetAllUnreadMail()
        {
            return AY_Mail.GetAllUnreadMail();
        }

        /// <summary>
        /// Marks the mail read and saves the inbox; its actions are left to the caller.
        /// </summary>
        public static void MarkMailAsRead(AY_MailData mailData)
        {
            AY_Mail.MarkMailAsRead(mailData);
        }

        private static void OnReceiveMail()
        {
            if (mailDelegate != null)
            {
                mailDelegate.OnMailUpdated();
            }
        }
    }
}
