/*
 * Builds a row of five slots when the scene starts. The Slot prefab is cloned five times under
 * this object and placed left to right at x -3.9, -1.95, 0, 2 and 4, with the same y and z. Each
 * clone then gets its SlotMovement index 1 to 5. The static SlotMovement.init runs before any
 * clone exists.
 */
using UnityEngine;
using SELSALIO.Game.Slots;

namespace SELSALIO.Game.Slots {
	public class InitSlot : MonoBehaviour {

		public GameObject Slot;

		// Use this for initialization
		void Start () {
			SlotMovement.init ();
			Transform parent = gameObject.transform;
			GameObject slot1 = Instantiate(Slot);
			slot1.transform.parent = parent;
			slot1.transform.localPosition = new Vector3(-3.9F, 0.53F ,-0.5F);
			GameObject slot2 = Instantiate(Slot);
			slot2.transform.parent = parent;
			slot2.transform.localPosition = new Vector3(-1.95F, 0.53F ,-0.5F);
			GameObject slot3 = Instantiate(Slot);
			slot3.transform.parent = parent;
			slot3.transform.localPosition = new Vector3(0.0F, 0.53F ,-0.5F);
			GameObject slot4 = Instantiate(Slot);
			slot4.transform.parent = parent;
			slot4.transform.localPosition = new Vector3(2.0F, 0.53F ,-0.5F);
			GameObject slot5 = Instantiate(Slot);
			slot5.transform.parent = parent;
			slot5.transform.localPosition = new Vector3(4.0F, 0.53F ,-0.5F);

			// Instance init runs only after all five clones are parented and placed; the second
			// argument falls by 0.005 per slot, from 0.10 to 0.080.
			slot1.GetComponent<SlotMovement>().init(1, 0.10F);
			slot2.GetComponent<SlotMovement>().init(2, 0.095F);
			slot3.GetComponent<SlotMovement>().init(3, 0.09F);
			slot4.GetComponent<SlotMovement>().init(4, 0.085F);
			slot5.GetComponent<SlotMovement>().init(5, 0.080F);
		
		}
		
		// Update is called once per frame
		void Update () {
		}
	}
}
