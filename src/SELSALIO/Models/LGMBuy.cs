/*
 * Describes a purchasable offer with store product data, price, granted amounts and an
 * availability window. purchase returns a non-empty m_productId when one is set. Otherwise it
 * picks one of three fixed free-offer identifiers according to which of m_amountAI and m_amount
 * are positive.
 */
using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Models
{
    public class LGMBuy : LGMObject
    {
        public LGMBuy()
        {
        }
        
        /// <summary>
        /// With no product id, m_amountAI 3 and m_amount 0 give "free.aigames". When both amounts
        /// are zero or negative, the checks fall through to "free.points".
        /// </summary>
        public string purchase()
        {
            if (m_productId != null && m_productId.Length > 0)
                return m_productId;
            
            if (m_amountAI > 0 && m_amount > 0)
                return "free.points.aigames";
            
            if (m_amountAI > 0)
                return "free.aigames";
            
            return "free.points";
        }

        public string m_icon;
        
        public string m_productId;
        
        public string m_title;
        
        public string m_description;
        
        public string m_currency;
        
        public double m_price;
        
        public int m_amount;
        
        public int m_amountAI;
        
        
        public bool m_available;
        
        public int m_availableCount;
        
        public int m_type;
        
        public int m_begin;
        
        public int m_end;
        
        public LGData m_info;
    }
}
