/*
 * Shows a rating of up to three as slots, each of which shows either its rate object or its norate
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class LGVRating : LGVObject {

	[SerializeField]
	protected GameObject m_rate1;

	[SerializeField]
	protected GameObject m_rate2;

	[SerializeField]
	protected GameObject m_rate3;

	[SerializeField]
	protected GameObject m_norate1;

	[SerializeField]
	protected GameObject m_norate2;

	[SerializeField]
	protected GameObject m_norate3;

	protected LGVRating() {
	}

	/// <summary>
	/// For example, n=2 activates rate1, rate2 and norate3, and deactivates rate3, norate2 and
	/// norate1. Any value above 3 fills every slot.
	/// </summary>
	public virtual void setRating(int n) {

		if(m_rate1!=null) {
			m_rate1.SetActive(n>=1);
		}

		if(m_rate2!=null) {
			m_rate2.SetActive(n>=2);
		}

		if(m_rate3!=null) {
			m_rate3.SetActive(n>=3);
		}

		if(m_norate3!=null) {
			m_norate3.SetActive(n<=2);
		}

		if(m_norate2!=null) {
			m_norate2.SetActive(n<=1);
		}

		if(m_norate1!=null) {
			m_norate1.SetActive(n==0);
		}
	}
}
