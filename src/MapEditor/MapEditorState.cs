using SkaterXL.Core;
using SkaterXL.Map;
using UnityEngine;

namespace MapEditor
{
    /// <summary>
    /// Abstract class for any Scriptmode State. This script has to be placed on a gameobject with a Alt cam in its children that will be activated/deactivated for each state seperatly
    /// </summary>
    public abstract class MapEditorState : MonoBehaviour
    {
        /// <summary>
        /// Reference to the constroller script attached to the root ScriptModController object
        /// </summary>
        public MapEditorController mapEditor { get; private set; }

        public Texture2D Icon = null;

        /// <summary>
        /// Called by the StateController when this State is activated
        /// </summary>
        /// <param name="previousState">The last state that was active</param>
        public abstract void Enter(MapEditorState previousState);


        /// <summary>
        /// Called by the StateController when the state is deactivated
        /// </summary>
        /// <param name="nextState">The next state that will be active</param>
        public abstract void Exit(MapEditorState nextState);

        public virtual bool AllowQuickSelection => true;
        public virtual bool NeedsSelectedObject => false;
        public virtual bool NeedsNoSelectedObject => false;
        public bool showInSelection = true;

        protected IMapEditorSelectable selectedObject { get => mapEditor.selectedObject; set => mapEditor.selectedObject = value; }
        /// <summary>
        /// Multiplier for movement and step sizes, changed with DPad up and down.
        /// </summary>
        protected virtual float SpeedFactor => mapEditor.SpeedFactor;

        public virtual Vector3 MultiplayerPinPosition
        {
            get
            {
                if (this.selectedObject == null)
                    return Camera.main.transform.position;

                // The pin floats 1.5 above the selected object, or sits at the camera when nothing
                // is selected.
                return selectedObject.position + Vector3.up * 1.5f;
            }
        }

        protected virtual void Awake()
        {
            // Controller is looked up in the parents, so each state must sit under a
            // MapEditorController.
            mapEditor = GetComponentInParent<MapEditorController>();
        }

        /// <summary>
        /// Triggere if selected object changed
        /// </summary>
        public virtual void OnSelectedChanged(IMapEditorSelectable previousSelected, IMapEditorSelectable newSelected)
        {
        }

        /// <summary>
        /// Called when any DPad key is pressed. E.g. Undo, Redo, Speedup, Speeddown
        /// </summary>
        public virtual void OnDpadLeft()
        {
            this.mapEditor.Undo();
        }

        public virtual void OnDpadRight()
        {
            this.mapEditor.Redo();
        }

        public virtual void OnDpadUp()
        {
            this.mapEditor.SpeedFactorUp();
        }

        public virtual void OnDpadDown()
        {
            this.mapEditor.SpeedFactorDown();
        }


        /// <summary>
        /// Called when B is pressed. Can be handled to prevent switching to next state
        /// </summary>
        /// <returns>True if handled</returns>
        public virtual bool OnBackPressed() => false;
    }
}
