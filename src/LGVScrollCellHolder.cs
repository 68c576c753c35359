/*
 * Placeholder in a scroll list that creates its real cell from Prefab only when it first becomes
 * visible. Start subscribes to CullListner's cull events. The first visible event instantiates the
 * cell at end of frame, and later events activate or deactivate it. The item given to setItem is
 * kept and handed to the cell either at once or right after the cell is created.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

using SELSALIO.Common.Events;

public class LGVScrollCellHolder : LGVObject {

	public LGVObject Prefab;

	[SerializeField]
	protected MaskableGraphic CullListner;

	protected object m_context;
	protected LGVScrollCell m_cell;

	protected bool m_wasVisible=false;
	protected bool m_wasSet=false;

	protected virtual void onSetItem(object context) {

		m_cell.SetItem(m_context);

	}

	public virtual void setItem(object context) {

		m_wasSet=true;
		m_context=context;

		if(m_cell!=null) {
			onSetItem(m_context);
		}
	}
	public virtual object getItem() {
		return m_context;
	}



	protected IEnumerator addElement() {
		
		yield return new WaitForEndOfFrame();

		GameObject giftIconGO=Prefab.instantiate();

		giftIconGO.transform.SetParent(this.transform,false);

		m_cell=giftIconGO.GetComponent<LGVScrollCell>();

		if(m_wasSet) {
			onSetItem(m_context);
		}

	}

	protected IEnumerator setActiveElement(bool active) {
		yield return new WaitForEndOfFrame();
		m_cell.gameObject.SetActive(active);
	}

	public void onCullStateChanged (bool notVisible) 
	{

		// StartCoroutine needs an active object, so events that arrive while this holder or its
		// parent is inactive are ignored.
		if (transform.parent.gameObject.activeInHierarchy && gameObject.activeInHierarchy) {

			if (!notVisible && m_cell == null) {
				m_wasVisible=true;
				StartCoroutine(addElement());
			}
			else
			if(!notVisible) 
			{
				StartCoroutine(setActiveElement(true));
			}
			else
			if(m_cell!=null) {
				StartCoroutine(setActiveElement(false));
			}

		}
	}

	void Start()
	{
		CullListner.onCullStateChanged.AddListener (onCullStateChanged);
		CullListner.canvasRenderer.cull = true;
		
	}

	void Update()
	{
		
	}
}
