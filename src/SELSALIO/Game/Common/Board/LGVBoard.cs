/*
 * A board view bound to an LGMBoard model and a parent LGVGame. Setting m_model tears down any
 * earlier binding and runs create, which builds an empty cell list, hides then shows the razmetka,
 * and calls onCreate and update. destroy reverses this: it leaves the game, rotates back, destroys
 * each cell, unlinks the model and removes itself from the parent. Touches go to one selected
 * object at a time. touchesBegan picks the game's hit, or the auxiliary hit, only if that object
 * is registered in abp. Later touch calls go to it until an end or cancel clears the selection.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using SELSALIO.Common;

namespace SELSALIO.Game.Common.Board {
    public class LGVBoard : LGVGameObject, ILGVBoard {

        /// <summary>
        /// When true, destroy rotates the board back to 0 and clears the flag.
        /// </summary>
        public bool m_rotate { get; set; }

        /// <summary>
        /// Holds LGVBoardCell views. It is null before create and after destroy, which update uses
        /// as its not-built guard.
        /// </summary>
        public ArrayList m_cells;

        private LGMBoard _m_model;
        public LGMBoard m_model { 
            get { return _m_model; }
            set { 
                // Assigning the same model again does nothing, so create does not rerun.
                if (_m_model == value) { return; }
                var oldVal = _m_model;
                // destroy sets m_model to null and re-enters this setter. By then m_game is
                // already null, so no second destroy runs.
                if (oldVal != null && m_game != null) { destroy(); }
                _m_model = value;
                if(_m_model != null) { 
                    // Links the model back to this view before the view is built.
                    _m_model.m_view = this;
                    create();
                }
            }
        }
        private LGVGame _m_game;
        public LGVGame m_game {
            get {
                return _m_game;
            }
            set {
                // Only a null assignment removes the board from the current game's
                // m_activeObjects.
                if (value == null && m_game != null) {
                    _m_game.m_activeObjects.Remove(this);
                }
                _m_game = value;
                if(_m_game != null) {
                    _m_game.m_activeObjects.Add(this);
                }
            }
        }

        public LGVBoard() { }

        // CONSTRUCTORS
        public static LGVBoard board (LGVObject prefab, LGVGame parent, RectTransform templatePosition) {
            // Parents the new instance under the game with its local layout kept, registers it
            // with the game, and moves it to the template's world position. No model is set here.
            var go = prefab.instantiate();
            go.transform.SetParent(parent.transform, false);
            var board = go.GetComponent<LGVBoard>();
            board.m_game = parent;
            board.transform.position = templatePosition.position;
            return board;
        }

        // UPDATE

        // called from parent after all childrens were updated
        // parent update all childrens
        public void update() {
            // Subclass update hooks stay silent until create has built m_cells.
            if(m_cells == null) { return; }
            onUpdate();
        }

        public override void onUpdate(){}

        // CREATE
        public void create() {
            m_cells = new ArrayList();
            // Hiding first means the razmetka is drawn again from scratch.
            hideRazmetka();
            showRazmetka();
            onCreate();
            update();
        }

        protected virtual void onCreate() {}

        // DESTROY
        public void destroy() {
            // clear stuff
            clear();
            onDestroy();
            // The game is saved before m_game is cleared, because the final removeChild needs it.
            var parent = m_game;
            m_game = null;
            if (m_rotate) {
                rotateTo(0);
                m_rotate = false;
            }
            // destroy all board cells
            for(var i=0;i<m_cells.Count;i++) {
                var cell = m_cells[i] as LGVBoardCell;
                cell.destroy();
            }
            m_cells.Clear();
            m_cells = null;
            // remove itself from model
            if (m_model != null) {
                // The model's back-link is cleared only if it still points at this board.
                if(this.Equals(m_model.m_view)) {
                    m_model.m_view = null;
                }
                m_model = null;
            }
            // remove itself from parent
			parent.removeChild(this);

        }

        protected virtual void onDestroy() {}


        // RAZMETKA
        public virtual void showRazmetka(){}
        public virtual void hideRazmetka(){}

        public override void touchesBegan(Vector2 touch) {

            // A touch already in progress keeps its object, so a second began is ignored.
            if(m_currentActiveObject != null) { return; }
            // With no object ever registered by activeAdd, nothing can be selected.
            if(abp == null) { return; }

            LGVGameObject obj = m_game.hitTest(touch);
            
            if(obj!=null && abp.Contains(obj))
            {
                m_currentActiveObject = obj as LGVGameObject;
            }
            else{
                // Tried only when the main hit is missing or not registered in abp.
                obj = m_game.hitTestAux(touch);
                if(obj!=null && abp.Contains(obj))
                {
                    m_currentActiveObject = obj as LGVGameObject;
                }
                else{
                    return;
                }
            }
            logMsg("Game object " + obj + " was selected");
            m_currentActiveObject.touchesBegan(touch);
        }

        public override void touchesMoved(Vector2 touch) {
            if (m_currentActiveObject == null) { return; }
            m_currentActiveObject.touchesMoved(touch);
        }

        public override void touchesEnded(Vector2 touch) {
            if (m_currentActiveObject == null) { return; }
            m_currentActiveObject.touchesEnded(touch);
            // Clearing the selection lets the next touchesBegan select again.
            m_currentActiveObject = null;
        }

        public override void touchesCancelled(Vector2 touch) {
            if (m_currentActiveObject == null) { return; }
            m_currentActiveObject.touchesCancelled(touch);
            m_currentActiveObject = null;
        }
    }

} // SELSALIO.Game.Common.Board
