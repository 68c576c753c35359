/*
 * Base for every bank cell: it holds the offer model, the cell kind chosen by LGSBank and the
 * press callback.
 */
using SELSALIO.Models;
using SELSALIO.Common.Events;

public class LGVBankCell : LGVObject {

	protected LGMBuy m_model;
	public enum LGVBankCellType {
		LGVBankBuyCell,
		LGVBankExternalCell,
		LGVBankBonusCell,
		LGVBankActionCell,
		LGVBankFreeCell,
		LGVBankFreeBonusCell,
		LGVBankRateCell,
		LGVBankWallCell,
	}

	public delegate void onCellPress(LGMBuy model);
	public LGVBankCellType m_type;
	public onCellPress onCellPressDelegate;

	public LGMBuy model() {
		return (m_model);
	}
	public virtual void setModel(LGMObject model) {
		// A model that is not an LGMBuy leaves m_model null.
		m_model = model as LGMBuy;
	}
	public void stop() {
		// Removes every event subscription and schedule this cell owns, which ends the free cell
		// countdown.
		eventUnsignAll();
		eventUnscheduleAll();
	}

	public virtual void onPress() {
        // Without a callback, a press does nothing.
        if (onCellPressDelegate != null) {
            this.onCellPressDelegate(m_model);
        }
    }
}
