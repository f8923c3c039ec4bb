/*
 * Serializable records of in-app purchases: a running count and revenue total, plus a list of
 * delivered entries that each pair a purchase key with its token.
 */
using System.Collections.Generic;
using System;

namespace RalbeVex.Public
{
    [System.Serializable]
    public class IAPPurchasedData
    {
        public int IAPSuccessCount;
        public double IAPSuccessRevenue;
        /// <summary>
        /// Starts as an empty list, so a newly built instance can be appended to without a null
        /// check.
        /// </summary>
        public List<IAPDeliveredData> IAPDeliveredDatas = new List<IAPDeliveredData>();
    }
    [System.Serializable]
    public class IAPDeliveredData
    {
        public string purchaseIAPKey;
        public string purchaseToken;
        /// <summary>
        /// Stores both strings as given, without validation.
        /// </summary>
        public IAPDeliveredData(string mPurchaseIAPKey, string mPurchaseToken)
        {
            this.purchaseIAPKey = mPurchaseIAPKey;
            this.purchaseToken = mPurchaseToken;
        }
    }
}
