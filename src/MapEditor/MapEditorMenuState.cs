/*
 * Base for menu states that show a canvas while active and remember where they were opened from.
 * Enter and Exit compare the other state with subMenuState and prevState to tell a return from a
 * submenu apart from a fresh opening. Visiting a submenu therefore keeps the original prevState,
 * which OnBackPressed returns to on B. The empty D-pad overrides turn off the base undo, redo and
 * speed actions inside menus.
 */
using SkaterXL.Core;
using SkaterXL.Data;
using SkaterXL.Map;
using UnityEngine;

namespace MapEditor
{
    public abstract class MapEditorMenuState : MapEditorState
    {
        public Canvas menuCanvas;

        private MapEditorState prevState;
        private MapEditorState subMenuState;

        public override bool AllowQuickSelection => false;

        public override void Enter(MapEditorState previousState)
        {
            // Coming back from a submenu clears it but leaves prevState, so B still goes to the
            // state that opened the menu.
            if(previousState == subMenuState)
            {
                this.subMenuState = null;
            }
            else
            {
                this.prevState = previousState;
            }

            this.menuCanvas.gameObject.SetActive(true);
        }

        public override void Exit(MapEditorState nextState)
        {
            if(this.prevState == nextState)
            {
                this.subMenuState = null;
                this.prevState = null;
            }
            else
            {
                this.subMenuState = nextState;
            }

            this.menuCanvas.gameObject.SetActive(false);
        }

        public override void OnDpadUp()
        {
        }

        public override void OnDpadDown()
        {
        }

        public override void OnDpadRight()
        {
        }

        public override void OnDpadLeft()
        {
        }

        public override bool OnBackPressed()
        {
            if(this.prevState != null)
            {
                if (RewiredInput.PrimaryPlayer.GetButtonDown(RewiredConsts.Action.B))
                {
                    this.mapEditor.ChangeState(this.prevState);
                    return true;
                }
            }

            return false;
        }
    }
}
