/*
 * Draws paylines as chains of spheres and cylinders under three containers, normal, active and
 * passive, each created on first use at the line start and scaled 1.8. Awake stores a static
 * reference, so other components reach the instance through get(). Callers add lines with the
 * showLine* methods and remove a whole container with the matching deleteLines* method. During the
 * line-select transition, Update redraws every line of the current group and removes them 1.5 s
 * later.
 */
using UnityEngine;

namespace SELSALIO.Game.Slots {
	public class Lines : MonoBehaviour {

		public GameObject m_cylinder;

		public GameObject m_sphere;

		protected GameObject m_parentNormal;

		protected GameObject m_parentActive;

		protected GameObject m_parentPassive;

		protected SlotModel m_model;

		protected SlotLines m_lines;

		protected Vector3 m_vectorBegin;

		protected static Lines m_this;
		
		void Awake() {
			// The last instance to wake is the one get() returns; get() returns null before any
			// Awake.
			m_this = this;
		}

		// Use this for initialization
		void Start () {
			m_model = game.model();
			m_lines = game.model().lines();
			// Each container is placed here, 0.1 along z from m_lines.begin().
			m_vectorBegin = m_lines.begin() + new Vector3(0.0F, 0.0F, 0.1F);
		}

		public static Lines get() {
			return m_this;
		}


		public void clear() {
			// With no name given, this stops every pending Invoke on this component, including a
			// scheduled deleteLinesNormal.
			CancelInvoke();
			deleteLinesNormal();
			deleteLinesActive();
			deleteLinesPassive();
		}

		// ラインの表示切替
		public void setActiveLines(bool b) {
			if (m_parentNormal) m_parentNormal.SetActive(b);
			if (m_parentActive) m_parentActive.SetActive(b);
			if (m_parentPassive) m_parentPassive.SetActive(b);
		}


		// Update is called once per frame
		void Update () {
			if (game.isTransitionLineSelect()) {
				showLines();
			}

		}

		private void showLines() {
			CancelInvoke("deleteLines");

			SlotGroup g = m_model.group(m_model.groupCurrent());

			clear();

			for (int i = 0; i < g.positions().Count; i++) {

				showLineNormal(g.positions()[i]);

			}

			// The method is called by name, so this string must match it.
			Invoke("deleteLinesNormal", 1.5F);
		}
		
		protected GameObject parentCreateNormal() {
			// Unity's bool test is false both before creation and after Destroy, so a new
			// container is built after each delete.
			if (m_parentNormal) return m_parentNormal;
			
			m_parentNormal = new GameObject();
			m_parentNormal.transform.parent = transform;
			m_parentNormal.transform.position = m_vectorBegin;
			m_parentNormal.transform.localScale = new Vector3(1.8F, 1.8F, 1.8F);
			m_parentNormal.name = "linesgroupnormal";

			return m_parentNormal;
		}

		protected GameObject parentCreateActive() {
			if (m_parentActive) return m_parentActive;
			
			m_parentActive = new GameObject();
			m_parentActive.transform.parent = transform;
			m_parentActive.transform.position = m_vectorBegin;
			m_parentActive.transform.localScale = new Vector3(1.8F, 1.8F, 1.8F);
			m_parentActive.name	= "linesgroupactive";

			return m_parentActive;
		}

		protected GameObject parentCreatePassive() {
			if (m_parentPassive) return m_parentPassive;
			
			m_parentPassive = new GameObject();
			m_parentPassive.transform.parent = transform;
			m_parentPassive.transform.position = m_vectorBegin;
			m_parentPassive.transform.localScale = new Vector3(1.8F, 1.8F, 1.8F);
			m_parentPassive.name = "linesgrouppassive";

			return m_parentPassive;
		}

		public void deleteLinesNormal() {
			if (m_parentNormal) {
				Destroy(m_parentNormal);
				m_parentNormal = null;
			}
		}

		public void deleteLinesActive() {
			if (m_parentActive) {
				Destroy(m_parentActive);
				m_parentActive = null;
			}
		}

		public void deleteLinesPassive() {
			if (m_parentPassive) {
				Destroy(m_parentPassive);
				m_parentPassive = null;
			}
		}


		// ラインの表示
		public void showLine(GameObject parent, int id, Color color, int thickness = 2) {
			SlotLine line = m_lines.line(id);

			if (line == null) return;
			// Turns all containers back on in case setActiveLines(false) hid them.
			setActiveLines(true);
			// Gives each id its own depth: id 1 sits at 0, id 16 at 0.1 forward.
			Vector3 z = Vector3.forward*(id-1)/150.0F;

			// Draws one segment per pair of neighbouring points, so a four-point line gives three
			// segments; a line with fewer than two points draws nothing.
			for (int i = 0; i < line.pointCount()-1; i++) {
				Vector3 v1 = line.point(i) + z;
				Vector3 v2 = line.point(i + 1) + z;

				drawLine(parent, v1, v2, line.isColor() ? line.color() : color, thickness);
			}
		}

		public void showLineNormal(int id) {
			showLine(parentCreateNormal(), id, m_lines.colorNormal(), m_lines.thicknessNormal());
		}

		public void showLineActive(int id) {
			showLine(parentCreateActive(), id, m_lines.colorActive(), m_lines.thicknessActive());
		}

		public void showLinePassive(int id) {
			showLine(parentCreatePassive(), id, m_lines.colorPassive(), m_lines.thicknessPassive());
		}

		private void drawLine(GameObject parent, Vector3 p1, Vector3 p2, Color color, float scale=2.0F) {
			// Turns thickness into a scale: 2 gives 0.024 on the spheres and on the cylinder's x
			// and z.
			scale *= 0.012F;

			GameObject sp1 = Instantiate(m_sphere);
			sp1.GetComponent<Renderer>().material.color = color;
			sp1.transform.parent = parent.transform;
			sp1.transform.localPosition = p1;
			sp1.transform.localScale = new Vector3(scale, scale, scale);

			GameObject cy = Instantiate(m_cylinder);
			cy.transform.parent = parent.transform;
			cy.transform.localPosition = Vector3.Lerp(p1, p2, 0.5F);
			// Turns the cylinder's local y axis onto the segment: a flat rightward segment gives
			// -90, and one rising at 45 degrees gives 135.
			float angle = ((p2.y > p1.y) ? 1.0F : -1.0F) * (Vector3.Angle(Vector3.right, p2 - p1) + 90.0F);
			cy.transform.localRotation = Quaternion.Euler(0.0F, 0.0F, angle);
			// A y scale of half the distance spans the segment when the cylinder mesh is two units
			// tall along its local y.
			cy.transform.localScale = new Vector3(scale, Vector3.Distance(p1, p2)/2.0F, scale);
			cy.GetComponent<Renderer>().material.color = color;
	
			GameObject sp2 = Instantiate(m_sphere);
			sp2.GetComponent<Renderer>().material.color = color;
			sp2.transform.parent = parent.transform;
			sp2.transform.localPosition = p2;
			sp2.transform.localScale = new Vector3(scale, scale, scale);
		}
	}
}
