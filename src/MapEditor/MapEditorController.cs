/*
 * Keeps the editor states on child objects. Awake deactivates them all, OnEnable or Start enters
 * FreeLookState, and OnDisable exits and deactivates the current state. ChangeState exits and
 * deactivates the old state, then activates and enters the new one, handing each the other.
 * Selection changes go to the current state. Undo and redo go to undoSystem, and LoadMap rebuilds
 * the placed splines from JSON through CreateNewSpline.
 */
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using SkaterXL.Management;
using UnityEngine;

namespace MapEditor
{
    // Runs the map editor: one state at a time (each on its own object, active only while current), the
    // D-pad and B routed to it, the selection, speed factor and undo history.
    public class MapEditorController : MonoBehaviour
    {
        /// <summary>
        /// Entered whenever the controller is enabled with no current state, and the target of an
        /// unhandled B press.
        /// </summary>
        public MapEditorState FreeLookState;
        public Transform placedObjectsParent;
        public Material splineMaterial;
        public float raycastDist = 100f;
        /// <summary>
        /// Doubling or halving from 1 reaches either limit in three steps: 8 up, 0.125 down.
        /// </summary>
        public float minSpeedFactor = 0.125f;
        public float maxSpeedFactor = 8f;

        /// <summary>
        /// Cleared by LoadMap, because its entries refer to objects the load destroys.
        /// </summary>
        public MapEditorUndoSystem undoSystem = new MapEditorUndoSystem();

        public MapEditorState CurrentState { get; private set; }
        public float SpeedFactor { get; private set; } = 1f;

        private IMapEditorSelectable _selectedObject;

        public IMapEditorSelectable selectedObject
        {
            get => _selectedObject;
            set
            {
                IMapEditorSelectable previous = _selectedObject;
                _selectedObject = value;
                // Only a real change is reported, and only while a state is running; setting the
                // same value does nothing more.
                if (previous != value && CurrentState != null)
                {
                    CurrentState.OnSelectedChanged(previous, value);
                }
            }
        }

        private void Awake()
        {
            foreach (MapEditorState state in GetComponentsInChildren<MapEditorState>(true))
            {
                // Every state starts inactive, so only a state that is entered becomes active.
                SetStateActive(state, false);
            }
        }

        private void OnEnable()
        {
            // Guarded so re-enabling while a state is running does not enter free look again.
            if (CurrentState == null && FreeLookState != null)
            {
                ChangeState(FreeLookState);
            }
        }

        private void Start()
        {
            // A second attempt after all Awake calls have run; it does nothing if OnEnable already
            // entered a state.
            OnEnable();
        }

        private void OnDisable()
        {
            if (CurrentState != null)
            {
                // A null next state tells the state that none follows; clearing CurrentState lets
                // the next OnEnable enter free look.
                CurrentState.Exit(null);
                SetStateActive(CurrentState, false);
                CurrentState = null;
            }
        }

        private void Update()
        {
            // Input is ignored while no state runs or no primary player exists.
            Rewired.Player player = RewiredInput.PrimaryPlayer;
            if (CurrentState == null || player == null)
            {
                return;
            }
            if (player.GetButtonDown(RewiredConsts.Action.DpadUp))
            {
                CurrentState.OnDpadUp();
            }
            if (player.GetButtonDown(RewiredConsts.Action.DpadDown))
            {
                CurrentState.OnDpadDown();
            }
            if (player.GetButtonDown(RewiredConsts.Action.DpadLeft))
            {
                CurrentState.OnDpadLeft();
            }
            if (player.GetButtonDown(RewiredConsts.Action.DpadRight))
            {
                CurrentState.OnDpadRight();
            }
            // B not handled by the state goes back to free look.
            if (player.GetButtonDown(RewiredConsts.Action.B) && !CurrentState.OnBackPressed() && CurrentState != FreeLookState)
            {
                // Reached only when the state left B unhandled and is not free look; OnBackPressed
                // itself runs on every B press.
                ChangeState(FreeLookState);
            }
        }

        // Refused for a state that needs a selection while nothing is selected; a state that needs none clears it.
        public void ChangeState(MapEditorState nextState)
        {
            // Asking for the current state is a no-op, so Exit and Enter never run for a state
            // switching to itself.
            if (nextState == null || nextState == CurrentState || (nextState.NeedsSelectedObject && selectedObject == null))
            {
                return;
            }
            if (nextState.NeedsNoSelectedObject)
            {
                // The selection is cleared while the old state is still current, so that state
                // receives OnSelectedChanged.
                selectedObject = null;
            }
            MapEditorState previous = CurrentState;
            if (previous != null)
            {
                // Exit is given the next state and Enter the previous one, which is null on the
                // first entry.
                previous.Exit(nextState);
                SetStateActive(previous, false);
            }
            CurrentState = nextState;
            // The state's object is activated before Enter so its components are live when Enter
            // runs.
            SetStateActive(nextState, true);
            nextState.Enter(previous);
        }

        private void SetStateActive(MapEditorState state, bool active)
        {
            // A state on the controller's own object is never deactivated, because that would
            // disable the controller with it.
            if (state.gameObject != gameObject)
            {
                state.gameObject.SetActive(active);
            }
        }

        public void Undo()
        {
            undoSystem.Undo();
        }

        public void Redo()
        {
            undoSystem.Redo();
        }

        public void SpeedFactorUp()
        {
            // For example 4 becomes 8, and 8 stays 8.
            SpeedFactor = Mathf.Min(SpeedFactor * 2f, maxSpeedFactor);
        }

        public void SpeedFactorDown()
        {
            // For example 0.25 becomes 0.125, and 0.125 stays there.
            SpeedFactor = Mathf.Max(SpeedFactor * 0.5f, minSpeedFactor);
        }

        public MapEditorSplineObject CreateNewSpline(Transform parent)
        {
            // Parented without keeping world position; the empty MeshFilter is filled once the
            // spline object builds its mesh.
            GameObject go = new GameObject("Grind Spline");
            go.transform.SetParent(parent, false);
            go.AddComponent<MeshFilter>();
            MeshRenderer renderer = go.AddComponent<MeshRenderer>();
            if (splineMaterial != null)
            {
                renderer.sharedMaterial = splineMaterial;
            }
            return go.AddComponent<MapEditorSplineObject>();
        }

        // A map edit is UTF-8 JSON of its splines; loading replaces everything placed so far.
        public void LoadMap(byte[] data)
        {
            // The data must be a UTF-8 JSON array of spline records.
            List<SplineInstanceInfo> splines = JsonConvert.DeserializeObject<List<SplineInstanceInfo>>(Encoding.UTF8.GetString(data));
            foreach (Transform child in placedObjectsParent)
            {
                // Unity destroys objects at the end of the frame, so the children can be iterated
                // while they are marked for destruction.
                Destroy(child.gameObject);
            }
            // The selection and the undo history would otherwise point at removed objects.
            selectedObject = null;
            undoSystem.Clear();
            foreach (SplineInstanceInfo info in splines)
            {
                MapEditorSplineObject spline = CreateNewSpline(placedObjectsParent);
                foreach (SplineInstanceInfo.EdgeNode n in info.edgeNodes)
                {
                    spline.nodes.Add(new GrindableEdgeNode(n.center, n.widthDir, n.heightDir, n.edgeDir));
                }
                // Builds the mesh, the grindable layer and the collider from the loaded nodes.
                spline.MakeGrindable(true);
                // Set after MakeGrindable, so the saved layer replaces the grindable layer it
                // assigned.
                spline.gameObject.layer = info.layer;
                // An empty saved tag keeps the new object's default tag.
                if (!string.IsNullOrEmpty(info.tag))
                {
                    spline.tag = info.tag;
                }
            }
        }
    }
}
