/*
 * Keeps the mail centre's local, remote and month-card mail lists, persisted together in
 * ay_maildatas.json. The static constructor loads the saved lists or starts empty, and Init pulls
 * in local and month-card mail, then re-checks each time the app resumes through OnSystem. Remote
 * mail arrives through UpdateRemoteMail from a parsed inbox. Every update path raises
 * EVENT_RECEIVE_MAIL and saves only when it added something. Reading a mail marks it read and runs
 * its JSON actions through AY_Redeem and AY_BaseGameApp, tagging the grants with a mail source
 * code.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using SelbeRix.Utils;
using SelbeRix.Facebook;
using SelbeRix.App;
using RalbeVex.Private;

namespace RalbeVex.Public
{
    public class AY_Mail
    {
        /// <summary>
        /// 前后缀
        /// </summary>
        public const string logTag = "mail";

        /// <summary>
        /// 收到邮件事件
        /// </summary>
        public const string EVENT_RECEIVE_MAIL = "event_receive_mail";

        /// <summary>
        /// 邮件数据保存文件
        /// </summary>
        private const string mailDatasFile = "ay_maildatas.json";
        /// <summary>
        /// 邮件数据
        /// </summary>
        private static AY_MailDatas mailDatas;
        /// <summary>
        /// 本地邮件数据文件
        /// </summary>
        private static TextAsset localMailDatasTextAsset;

        static Action<bool> tv;
        static AY_Mail()
        {
            string mailDatasStr = AY_File.ReadFromFile(mailDatasFile);
            if (!string.IsNullOrEmpty(mailDatasStr))
            {
                mailDatas = JsonUtility.FromJson<AY_MailDatas>(mailDatasStr);
            }
            else
            {
                mailDatas = new AY_MailDatas();
            }
            // Run on both the loaded and the fresh data before any list is used.
            mailDatas.InitMailDatas();
        }

        public static void Init()
        {
            UpdateAllMailList();
            AY_Helper.AddOnSystem(logTag, OnSystem, 4);
        }

        /// <summary>
        /// 更新远程服务器上的邮件数据
        /// </summary>
        public static void UpdateRemoteMail(JSONNode inboxJSONNode)
        {
            Debugger.LogFormat(logTag, "UpdateRemoteMail: {0}", inboxJSONNode == null ? "null" : inboxJSONNode.ToString());
            bool bHave = false;
            if (inboxJSONNode != null && inboxJSONNode.Count > 0)
            {
                foreach (var msg in inboxJSONNode.Childs)
                {
                    // Only messages with an id and of type "support" become mail, and ids already
                    // stored are skipped, so repeated inbox fetches do not duplicate them.
                    if (msg["id"] != null && msg["type"] != null && msg["type"].Value == "support")
                    {
                        string mailId = msg["id"].Value;
                        if (!HasRemoteMail(mailId))
                        {
                            // The actions are kept as a JSON string and parsed only when the mail
                            // is read.
                            AY_MailData mailData = new AY_MailData(MailSource.Remote, msg["type"].Value, mailId, msg["title"].Value, msg["message"].Value, msg["actions"].ToString());
                            mailDatas.remoteMailList.Add(mailData);
                            bHave = true;
                        }
                    }
                }
            }

            if (bHave)
            {
                //通知
                AY_EventDispatcher.Instance.Dispatch(EVENT_RECEIVE_MAIL);
                SaveMailDatas();
            }
        }

        /// <summary>
        /// 获得全部未读邮件
        /// </summary>
        public static List<AY_MailData> GetAllUnreadMail()
        {
            // Results are ordered local, then remote, then month card.
            List<AY_MailData> totalMailList = new List<AY_MailData>();
            foreach (var item in mailDatas.localMailList)
            {
                if (item.mailStatus == MailStatus.Unread)
                {
                    totalMailList.Add(item);
                }
            }
            foreach (var item in mailDatas.remoteMailList)
            {
                if (item.mailStatus == MailStatus.Unread)
                {
                    totalMailList.Add(item);
                }
            }

            foreach (var item in mailDatas.monthCardMailList)
            {
                if (item.mailStatus == MailStatus.Unread)
                {
                    totalMailList.Add(item);
                }
            }
            return totalMailList;
        }

        /// <summary>
        /// 获得邮件
        /// </summary>
        public static AY_MailData GetMailData(MailSource mailSource, string mailId)
        {
            List<AY_MailData> mailList = mailDatas.GetMailList(mailSource);
            if (mailList != null)
            {
                foreach (var item in mailList)
                {
                    if (item.mailId.Equals(mailId))
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 阅读邮件
        /// </summary>
        public static void ReadMail(MailSource mailSource, string mailId)
        {
            ReadMail(GetMailData(mailSource, mailId));
        }

        /// <summary>
        /// The mail is marked read and saved before its actions run, so it stays read even if the
        /// actions fail to parse. A mail already read grants nothing again.
        /// </summary>
        public static void ReadMail(AY_MailData mailData)
        {
            if (mailData != null && mailData.mailStatus == MailStatus.Unread)
            {
                //标记为已读
                mailData.mailStatus = MailStatus.Readed;

                SaveMailDatas();

                if (!string.IsNullOrEmpty(mailData.actions))
                {
                    JSONNode actionsNode = null;
                    try
                    {
                        actionsNode = JSONNode.Parse(mailData.actions);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("MarkMailAsRead Parse Error: " + e.Message);
                    }
                    if (actionsNode != null && actionsNode.Count > 0)
                    {
                        // Sources other than local, remote and month card fall back to the redeem
                        // code (5).
                        int getItemSource = RalbeVex.Public.AY_ItemMgr.GET_ITEM_SOURCE_REDEEM;
                        if (mailData.mailSource == MailSource.Local)
                        {
                            getItemSource = RalbeVex.Public.AY_ItemMgr.GET_ITEM_SOURCE_MAIL_LOCAL;
                        }
                        else if (mailData.mailSource == MailSource.Remote)
                        {
                            getItemSource = RalbeVex.Public.AY_ItemMgr.GET_ITEM_SOURCE_MAIL_REMOTE;
                        }
                        else if (mailData.mailSource == MailSource.MonthCard)
                        {
                            getItemSource = RalbeVex.Public.AY_ItemMgr.GET_ITEM_SOURCE_MAIL_MONTH_CARD;
                        }

                        Debugger.Log(logTag, "ReadMail:" + mailData.actions);

                        foreach (var action in actionsNode.Childs)
                        {
                            // Actions in superActions go to both handlers; any other action goes
                            // to AY_BaseGameApp only when AY_Redeem reports it did not handle it.
                            if (action["action"] != null && AY_Redeem.superActions.Contains(action["action"].Value))
                            {
                                AY_Redeem.DealRedeemAction(action, getItemSource);
                                AY_BaseGameApp.DealRedeemActionInter(action);
                            }
                            else if(!AY_Redeem.DealRedeemAction(action, getItemSource))
                            {
                                AY_BaseGameApp.DealRedeemActionInter(action);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks the mail read and saves, without running its actions.
        /// </summary>
        internal static void MarkMailAsRead(AY_MailData mailData)
        {
            if (mailData != null)
            {
                mailData.mailStatus = MailStatus.Readed;
                SaveMailDatas();
            }
        }

        /// <summary>
        /// 会员邮件
        /// </summary>
        internal static bool UpdateMonthCardMailList(bool saveNow = false)
        {
            bool bHave = false;
            List<AY_MailData> newDatas = AY_MonthCard.GenerateRewardMail();
            if (newDatas != null)
            {
                foreach (var md in newDatas)
                {
                    bHave = true;
                    mailDatas.monthCardMailList.Add(md);
                }
            }

            if (bHave && saveNow)
            {
                //通知
                AY_EventDispatcher.Instance.Dispatch(EVENT_RECEIVE_MAIL);
                SaveMailDatas();
            }

            return bHave;
        }

        internal bool HasUnreadMail(MailSource mailSource)
        {
            List<AY_MailData> mailList = mailDatas.GetMailList(mailSource);
            if (mailList != null)
            {
                foreach (var item in mailList)
                {
                    if (item.mailStatus == MailStatus.Unread)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 更新本地邮件
        /// </summary>
        private static bool UpdateLocalMailList()
        {
            bool bHave = false;
            if (localMailDatasTextAsset == null)
            {
                // The resource is loaded once and cached for later refreshes.
                localMailDatasTextAsset = Resources.Load<TextAsset>("Data/mail_datas");
            }
            if (localMailDatasTextAsset != null)
            {
                string lmdStr = localMailDatasTextAsset.text;
                AY_MailDatasResource localMailDatas = JsonUtility.FromJson<AY_MailDatasResource>(lmdStr);
                if (localMailDatas != null && localMailDatas.localMailList != null)
                {
                    foreach (var item in localMailDatas.localMailList)
                    {
                        int dt = AY_Utils.GetUtcDtSec();
                        // A resource mail is added once, and only inside its window, with both
                        // ends inclusive. Example: effective 100 and expired 200 is added at 150
                        // and skipped at 250, so a mail first seen after expiry is never added.
                        if (!HasLocalMail(item.mailId) && item.effectiveDate <= dt && dt <= item.expiredDate)
                        {
                            item.mailSource = MailSource.Local;
                            // Stamped with the time it was added, not with the resource's date.
                            item.receiveDate = dt;
                            mailDatas.localMailList.Add(item);
                            bHave = true;
                        }
                    }
                }
            }
            return bHave;
        }

        /// <summary>
        /// 更新邮件中心全部邮件
        /// </summary>
        private static bool UpdateAllMailList()
        {
            // Both updates are called first so that neither is skipped by short-circuiting, and
            // then a single event and save cover them.
            bool b1 = UpdateLocalMailList();
            bool b2 = UpdateMonthCardMailList();
            if (b1 || b2)
            {
                // 通知
                AY_EventDispatcher.Instance.Dispatch(AY_Mail.EVENT_RECEIVE_MAIL);
                //保存
                SaveMailDatas();
            }

            return b1 || b2;
        }

        /// <summary>
        /// 是否已经有该本地邮件
        /// </summary>
        private static bool HasLocalMail(string mailId)
        {
            if (mailDatas.localMailList != null)
            {
                foreach (var item in mailDatas.localMailList)
                {
                    if (item.mailId.Equals(mailId))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 是否已经有该远程邮件
        /// </summary>
        private static bool HasRemoteMail(string mailId)
        {
            if (mailDatas.remoteMailList != null)
            {
                foreach (var item in mailDatas.remoteMailList)
                {
                    if (item.mailId.Equals(mailId))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 打印出所有邮件数据
        /// </summary>
        public static void PrintMailDatas()
        {
            Debug.Log(JsonUtility.ToJson(mailDatas, true));
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        private static void SaveMailDatas()
        {
            // Compact JSON, unlike the indented form in PrintMailDatas.
            string mailDatasStr = JsonUtility.ToJson(mailDatas);
            Debugger.Log(logTag, "SaveMailDatas: " + mailDatasStr);
            AY_File.WriteToFile(mailDatasFile, mailDatasStr);
        }

        private static void OnSystem(bool pauseStatus)
        {
            // Refreshes on resume (pauseStatus false), so mail that became effective while paused
            // appears.
            if (!pauseStatus)
            {
                UpdateAllMailList();
            }
        }
    }
}
