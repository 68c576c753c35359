/*
 * A base for game views built on named states. Each state maps skin names to Graphics, and
 * stateChange hides every skin and then shows those of the chosen state. Skins come from new Image
 * objects (skinAdd with a Texture2D, or skinCreate from a resource) or from existing graphics
 * (skinFind). skinAdd(name, state) then links them, and it needs both the skin and the state
 * registered first. The class also keeps abp, the active objects a subclass may select on touch,
 * and virtual hit-test and touch hooks.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


namespace SELSALIO.Game.Common {

	public class LGVGameObject : LGVObject {
        [HideInInspector] public string m_name;

        /// <summary>
        /// The object that subclasses such as LGVBoard forward touches to.
        /// </summary>
        protected LGVGameObject m_currentActiveObject;


        /// <summary>
        /// Filled by activeAdd and activeDel, and null until the first add.
        /// </summary>
        protected ArrayList abp;

        private string m_state;
        /// <summary>
        /// Maps each state name to a Hashtable of skin name to Graphic.
        /// </summary>
        private Hashtable m_states;
		/// <summary>
		/// Maps each skin name to its Graphic. One Graphic can belong to several states.
		/// </summary>
		private Hashtable m_skins;

        public LGVGameObject(){}


        public virtual void clear()
		{
			m_state = string.Empty;
			if (m_states != null) {
				m_states.Clear();
			}
			if (m_skins != null) {
				foreach (Graphic g in m_skins.Values) {
					// Destroys the GameObject of every skin, including those taken with skinFind.
					Destroy (g.gameObject);
				}
				m_skins.Clear ();
			}
		}


		public void stateAdd(string name)
		{
			if (m_states == null) {
				m_states = new Hashtable();
			}
			// Adding a state twice keeps its existing skin links.
			if (!m_states.ContainsKey(name)) {
				m_states.Add(name, new Hashtable());
			}
		}


		public void stateDel(string name)
		{
			if (m_states == null) {
				m_states = new Hashtable();
				return;
			}
			if (m_states.ContainsKey(name)) {
				m_states.Remove(name);
			}
		}


		public virtual void stateChange(string name)
		{
			// The name is recorded even when unknown, so stateCurrent returns it. An unknown name
			// leaves visibility unchanged.
			m_state = name;
			if (m_states == null) {
				m_states = new Hashtable();
				return;
			}
			if (m_skins == null) {
				m_skins = new Hashtable();
			}
			if (!m_states.ContainsKey(name)) {
				return;
			}
			// Every skin is hidden first, so a change from dice_2 to dice_5 hides dice_2 and shows
			// dice_5.
			hideAllSkins();
			Hashtable state = m_states[name] as Hashtable;
			foreach(Graphic it in state.Values)
			{
				it.setAlpha(1)	;
			}	
		}

		public string stateCurrent ()
		{
			return m_state;
		}

		public void hideAllSkins()
		{
			if (m_skins == null) { return; }
			foreach(Graphic it in m_skins.Values)
			{
				it.setAlpha(0);
			}
		}

		public void skinAdd(string name, Texture2D image)
		{
			if (m_skins == null) {
				m_skins = new Hashtable();
			}
			if (m_skins.ContainsKey(name)) {
				skinDel(name);
			}
			// Builds a child with a RectTransform and an Image. Its sprite covers the whole
			// texture with a centred pivot.
			GameObject newSkin = new GameObject("skin",new System.Type[] {typeof(RectTransform), typeof(Image) });
			Image skin = newSkin.GetComponent<Image>();
			RectTransform rect = newSkin.GetComponent<RectTransform> ();
			rect.SetParent(transform);
			skin.overrideSprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.5f));
			m_skins.Add (name, skin);
			// New skins stay hidden until a state shows them.
			skin.setAlpha (0);
		}

		public void skinFind(string name,string image)
		{
            if (m_skins == null)
            {
                m_skins = new Hashtable();
            }
            if (m_skins.ContainsKey(name))
            {
                skinDel(name);
            }

            var skin = find<Graphic>(image);
            // When no graphic is found, a warning is logged and no skin is registered.
            if (skin == null) {
                Debug.LogWarning(image + " not found in " + gameObject.name + " on skinFind(string name, string image) in LGVGameObject method"); 
                return;
            }
            m_skins.Add(name, skin);
            skin.setAlpha(0);
		}

		public void skinCreate(string name, string image)
		{
            var imageObj = new SELSALIO.Common.LGImage();
            imageObj.fromResource(image);

			skinAdd (name, imageObj.image ());
		}


		public void skinDel(string name)
		{
			if (m_skins == null) {
				m_skins = new Hashtable();
				return;
			}
			if (m_states != null) {
				// Unlinks the skin from every state before destroying it, so no state keeps a
				// destroyed Graphic.
				foreach(string it in m_states.Keys)
				{
					skinDel(name, it);
				}
			}
			if (m_skins.ContainsKey(name)) {
				Graphic skin = m_skins[name] as Graphic;
				Destroy(skin.gameObject);
				m_skins.Remove(name);
			}
		}


		public void skinAdd(string name, string state)
		{
			if (m_skins == null || m_states == null) { return; }
			if (!m_states.ContainsKey(state)) { return; }
			if (!m_skins.ContainsKey(name)) { return; }
			Graphic skin = m_skins[name] as Graphic;
			Hashtable stt = m_states[state] as Hashtable;
			// Hashtable.Add throws if this skin is already linked to the same state.
			stt.Add(name, skin);
			// Shows the skin now if the state is current. Otherwise it is hidden only when the
			// current state does not also include it, so a shared visible skin stays visible.
			if(state == m_state)
			{
				skin.setAlpha (1);
			}
			else if (m_state == null || !m_states.ContainsKey(m_state) || !(m_states[m_state] as Hashtable).ContainsKey(name))
			{
				skin.setAlpha (0);
			}
		}

		public void skinDel(string name, string state)
		{
			if (m_skins == null || m_states == null) { return; }
			if (!m_states.ContainsKey(state)) { return; }
			if (!m_skins.ContainsKey(name)) { return; }
			Graphic skin = m_skins[name] as Graphic;
			Hashtable stt = m_states[state] as Hashtable;
			stt.Remove(name);
			// Hidden at once only when unlinked from the current state.
			if(state == m_state)
			{
				skin.setAlpha (0);
			}
		}
		
		public bool isSkin(string name)
		{
			// Needs m_skins to exist already, which an earlier skin or stateChange call ensures.
			return m_skins.ContainsKey (name);
		}

		public bool isSkinShow(string name)
		{
			// Tests activeSelf, while state changes here adjust only alpha.
			return m_skins.ContainsKey (name) && (m_skins [name] as Graphic).gameObject.activeSelf;
		}


		public void fitSkin(string name, Vector3 rect)
		{
			if (m_skins == null || m_states == null) { return; }
			if (!m_skins.ContainsKey(name)) { return; }
			Graphic skin = m_skins[name] as Graphic;
			// Sets the local position, z included, and leaves size untouched.
			skin.transform.localPosition = rect;
		}

        public virtual bool hitTest(Vector3 pos) { 
            return false;
        }

        // Aux method testing for object which is above an actual game object.
        public virtual bool hitTestAux(Vector3 pos) {
            return false;
        }

        public virtual void touchesBegan(Vector2 touch) { }
        public virtual void touchesMoved(Vector2 touch) { }
        public virtual void touchesEnded(Vector2 touch) { }
        public virtual void touchesCancelled(Vector2 touch) { }

        public virtual void touchesBegan(LGVActiveObject obj, Vector2 coords) { }
        public virtual void touchesMoved(LGVActiveObject obj, Vector2 coords) { }
        public virtual void touchesEnded(LGVActiveObject obj, Vector2 coords) { }
        public virtual void touchesCancelled(LGVActiveObject obj, Vector2 coords) { }

        public void activeAdd(LGVActiveObject active) {
            // Duplicates are allowed, and activeDel removes only the first match.
            if (abp == null) { abp = new ArrayList(); }
            abp.Add(active);
        }

        public void activeDel(LGVActiveObject active) {
            if (abp == null) { return; }
            abp.Remove(active);
        }
	}

} // SELSALIO.Game.Common
