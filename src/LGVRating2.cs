/*
 * Rating variant that activates objects by exact value instead of cumulatively: 0 shows norate3, 1
 * shows rate1 and norate2, 2 shows rate2 and norate1, and 3 shows rate3 alone.
 */
using UnityEngine;

public class LGVRating2 : LGVRating {

	protected LGVRating2() {
	}

	public override void setRating(int n) {

		if(m_rate1!=null) {
			m_rate1.SetActive(n==1);
		}

		if(m_rate2!=null) {
			m_rate2.SetActive(n==2);
		}

		if(m_rate3!=null) {
			m_rate3.SetActive(n==3);
		}

		if(m_norate1!=null) {
			m_norate1.SetActive(n==2);
		}

		if(m_norate2!=null) {
			m_norate2.SetActive(n==1);
		}

		if(m_norate3!=null) {
			m_norate3.SetActive(n==0);
		}
	}
}
