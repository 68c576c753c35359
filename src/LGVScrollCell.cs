/*
 * Scroll list cell that stores the item bound through SetItem and returns it from GetItem.
 */
using UnityEngine;

public class LGVScrollCell : LGVObject {

	protected object m_context;

	public virtual void SetItem(object Context) {
		m_context=Context;

	}

	public virtual object GetItem() {
		return m_context;
	}
}
