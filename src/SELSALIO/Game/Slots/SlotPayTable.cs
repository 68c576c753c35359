/*
 * Fills the pay table's Text labels when the scene starts: wild, scatter and bonus captions from
 * BaseResource, then one payout per combination from the game model.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Slots
{
    public class SlotPayTable : MonoBehaviour
    {
        protected SlotModel m_model;
        void Start()
        {
            m_model = game.model();
            if (find("wild") != null)
                find("wild").text = BaseResource.resource("wild");
            if (find("scatter") != null)
                find("scatter").text = BaseResource.resource("scatter");
            if (find("bonus") != null)
                find("bonus").text = BaseResource.resource("bonus");
            // Combinations are 1-based. Each writes its pay into the child named s, the first
            // symbol id, an underscore and the symbol count (for example s3_5 for five of symbol
            // 3), and is skipped when no such child exists.
            for (int i = 0; i < m_model.combCount(); ++i)
            {
                var c = m_model.comb(i + 1);
                Text t = find("s" + c.symbol(0) + "_" + c.symbolCount());
                if (t != null)
                    t.text = c.pay().ToString();
            }
        }

        protected Text find(string name)
        {
            // Searches direct children only and returns the first name match; returns null when
            // none matches.
            for (int i = 0; i < transform.childCount; ++i)
            {
                if (name == transform.GetChild(i).gameObject.name)
                {
                    return transform.GetChild(i).gameObject.GetComponent<Text>();
                }
            }
            return null;
        }

        void Update()
        {
        }
    }
}
