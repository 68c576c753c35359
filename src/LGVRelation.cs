/*
 * Shows a relation marker for a user. When ignore is true only the ignore marker shows; otherwise
 * only the marker whose LGMUser relation constant equals relation shows.
 */
using UnityEngine;
using SELSALIO.Models;

public class LGVRelation : LGVObject {

	[SerializeField]
	protected GameObject m_relationNobody;

	[SerializeField]
	protected GameObject m_relationSelf;

	[SerializeField]
	protected GameObject m_relationFriend;

	[SerializeField]
	protected GameObject m_relationNeutral;

	[SerializeField]
	protected GameObject m_relationEnemy;

	[SerializeField]
	protected GameObject m_relationIgnore;

	protected LGVRelation() {
	}

	/// <summary>
	/// A relation value that matches no constant leaves every marker hidden. Unassigned marker
	/// fields are skipped, so a prefab may carry only some of them.
	/// </summary>
	public void setRelation(int relation,bool ignore) {
		if(m_relationNobody) {
			m_relationNobody.SetActive(!ignore && relation==LGMUser.relationNobody);
		}
		if(m_relationSelf) {
			m_relationSelf.SetActive(!ignore && relation==LGMUser.relationMe);
		}
		if(m_relationEnemy) {
			m_relationEnemy.SetActive(!ignore && relation==LGMUser.relationEnemy);
		}
		if(m_relationFriend) {
			m_relationFriend.SetActive(!ignore && relation==LGMUser.relationFriend);
		}
		if(m_relationNeutral) {
			m_relationNeutral.SetActive(!ignore && relation==LGMUser.relationNeutral);
		}
		if(m_relationIgnore) {
			m_relationIgnore.SetActive(ignore);
		}
			
	}

}
