/*
 * Holds three serializable mail lists, one for each MailSource value, and returns the list that
 * matches a given source. A new instance leaves every list null, so InitMailDatas must run before
 * GetMailList is used. A second serializable type carries only a local list.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using SimpleJSON;
using SelbeRix.Utils;
using RalbeVex.Private;

namespace RalbeVex.Public
{
	[System.Serializable]
	public class AY_MailDatas
	{
		public List<AY_MailData> localMailList;
		public List<AY_MailData> remoteMailList;
		public List<AY_MailData> monthCardMailList;

		public AY_MailDatas()
		{
		}

		public void InitMailDatas()
		{
			if(localMailList == null)
			{
				localMailList = new List<AY_MailData>();
			}
			if(remoteMailList == null)
			{
				remoteMailList = new List<AY_MailData>();
			}
			if(monthCardMailList == null)
			{
				monthCardMailList = new List<AY_MailData>();
			}
		}

		public List<AY_MailData> GetMailList(MailSource mailSource)
		{
			if(mailSource == MailSource.Local)
			{
				return localMailList;
			}
			else if(mailSource == MailSource.Remote)
			{
				return remoteMailList;
			}
			else if(mailSource == MailSource.MonthCard)
			{
				return monthCardMailList;
			}
			else
			{
				// Any source other than the three handled above yields null rather than a list.
				return null;
			}
		}
	}

	[System.Serializable]
	public class AY_MailDatasResource
	{
		public List<AY_MailData> localMailList;
	}
}
