/*
 * A cell view that mirrors an LGMBoardCell. Setting m_model destroys any earlier binding, links
 * the model back and runs create. update copies the model's m_active. The cell factory parents the
 * instance under the board and registers it in the board's active list for touch selection.
 * destroy undoes both through the LGVBoard found under m_owner.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace SELSALIO.Game.Common.Board
{
    public class LGVBoardCell : LGVActiveObject, ILGVBoardCell {

        public ArrayList m_shashkas { get; set; } // can be multiple shashka on one board

        public LGMBoardCell _m_model;
        public LGMBoardCell m_model { 
            get { return _m_model; }
            set { 
                if (_m_model == value) { return; }
                var oldVal = _m_model;
                // destroy clears _m_model directly rather than through this setter, so there is no
                // re-entry.
                if (oldVal != null) { destroy(); }
                _m_model = value;
                if(_m_model != null) { 
                    _m_model.m_view = this;
                    create();
                }
            }
        }

        public LGVBoardCell() { }

        // CONSTRUCTORS
        public static LGVBoardCell cell (GameObject prefab, LGVBoard board, LGVGame parent) {
            // m_owner becomes the game, not the board, and destroy later looks the board up from
            // it.
            var go = Instantiate(prefab);
            go.transform.SetParent(board.transform, false);
            var cell = go.GetComponent<LGVBoardCell>();
            cell.m_owner = parent;

            board.activeAdd(cell);

            return cell;
        }

        // UPDATE
        public void update(){
            // Without a model, update does nothing and onUpdate is skipped.
            if (m_model == null) { return; }
            m_active = m_model.m_active;
            onUpdate();
        }

        public override void onUpdate(){}

        // CREATE
        public void create() {
            onCreate();
            // A subclass's onCreate runs before the cell is marked active.
            m_active = true;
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
            // unlink itself from parent board
            if(m_owner != null) {				
				// Uses the first LGVBoard found under the owner game.
				var board = m_owner.GetComponentInChildren<LGVBoard>();
                board.activeDel(this);
				board.removeChild (this);
                m_owner = null;
            }
        }

        protected virtual void onDestroy(){}

		public virtual ILGVShashka shashka() {
			// Needs m_model set. Returns the view of the model's piece, or null when the model has
			// none.
			var sh = m_model.shashka ();
			if (sh == null) {
				return null;
			}
			return sh.m_view;
		}

        public virtual Vector3 shashkaRect() {
            return Vector3.zero;
        }


        Transform ILGVBoardCell.transform {
            get { return base.transform; }
        }

    }

} // SELSALIO.Game.Common.Board
