/*
 * A piece view that mirrors an LGMShashka with the same model binding as a cell. The factory
 * parents it under the game's board and registers it in that board's active list. destroy
 * unregisters it and removes it from the board. performMove reparents the piece into a new
 * container, raises the old and new containers to draw last, stores onMoveEnd and starts moveTo.
 */
using UnityEngine;

namespace SELSALIO.Game.Common.Board {
    public class LGVShashka : LGVActiveObject, ILGVShashka {

        public LGMShashka _m_model;
        public LGMShashka m_model { 
            get { return _m_model; }
            set { 
                if (_m_model == value) { return; }
                var oldVal = _m_model;
                if (oldVal != null) { destroy(); }
                _m_model = value;
                if(_m_model != null) { 
                    _m_model.m_view = this;
                    create();
                }
            }
        }

        public LGVShashka() { }

        // CONSTRUCTORS
        public static LGVShashka shashka (LGVObject prefab, LGVGame parent) {
			// The piece lives under the first LGVBoard found in the game, while m_owner stays the
			// game.
			LGVBoard board = parent.GetComponentInChildren<LGVBoard> ();
            var go = prefab.instantiate();
			go.transform.SetParent(board.transform, false);
            var shashka = go.GetComponent<LGVShashka>();
            shashka.m_owner = parent;

			board.activeAdd (shashka);

            return shashka;
        }

        // UPDATE
        public void update(){
            // Unlike a cell, onUpdate still runs when there is no model.
            if (m_model != null) {
                m_active = m_model.m_active;
            }
            onUpdate();
        }

        public override void onUpdate(){}

        // CREATE
        public void create() {
            onCreate();
            m_active = true;
            // update overwrites the true set above with the model's m_active, if a model is set.
            update();
        }

        protected virtual void onCreate() {}

        // DESTROY
        public void destroy(){
            // clear stuff
            clear();
            onDestroy();
            // unlink model
            if (m_model != null) {
                if(this.Equals(m_model.m_view)) {
                    m_model.m_view = null;
                }
                _m_model = null;
            }
            // unlink itself from parent
            if(m_owner != null) {				
				LGVBoard board = m_owner.GetComponentInChildren<LGVBoard>();
                board.activeDel(this);

                board.removeChild(this);
			}
            // m_owner is cleared even when it was already null.
            m_owner = null;
        }

        protected virtual void onDestroy(){}

        public virtual void onStepBegin() { }
        public virtual void onStepEnd() { }

        public void performMove(System.Action<MonoBehaviour> onMoveEnd, Transform newParentRectTransform, float x, float y, float duration, float delay) {
            // Moving these containers to last sibling makes Unity UI draw the moving piece above
            // its neighbours.
            transform.parent.parent.SetAsLastSibling();
            newParentRectTransform.parent.SetAsLastSibling();
            // SetParent without a second argument keeps the world position, so the move starts
            // from where the piece was.
            transform.SetParent(newParentRectTransform);

            // The callback is stored before the move starts.
            this.onMoveEnd = onMoveEnd;

            moveTo(x, y, duration, delay);
            bringToFront();
            m_owner.setNeedReorder();
        }

    }

} // SELSALIO.Game.Common.Board
