/*
 * Drives the map editor end to end through a simulated gamepad. Scene boots the game and places a
 * 4x1x1 box and the camera, then wires the outline manager, a temporary map edits folder, the
 * editor with its grind spline tool and two menus; it then requests the map editor state and runs
 * a frame. Every test except the axis one calls Scene first. Input goes through Tap and Hold,
 * which press buttons or set axes on the pad and run frames so the controller reads them. Spline
 * and Placed read the tool's unfinished spline and the finished one under placedObjectsParent.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Cinemachine;
using EPOOutline;
using GameManagement;
using MapEditor;
using Newtonsoft.Json;
using Rewired;
using SkaterXL.Core;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.HighDefinition;
using Xunit;
using Action = RewiredConsts.Action;

namespace Game.Tests
{
    public class MapEditorTests : EngineTest
    {
        /// <summary>
        /// Pad returned by Program.Boot; all test input goes through it.
        /// </summary>
        Joystick pad;
        MapEditorController editor;
        GrindSplineToolState tool;
        MapEditorMainMenu mainMenu;
        MapEditorLoadMenu loadMenu;
        /// <summary>
        /// Random temporary path; Scene does not create it, so tests that write edits create it
        /// themselves.
        /// </summary>
        string folder;

        // The world, a 4x1x1 box at the origin, and the editor with the spline tool as free look; the camera
        // looks at the box's front top edge at x.
        void Scene(float x = 0f)
        {
            pad = Program.Boot();
            Add<BoxCollider>("Box").size = new Vector3(4f, 1f, 1f);
            Camera.main.transform.position = new Vector3(x, 2f, -2f);
            // Going from y 2 down to the top face at y 0.5 drops 1.5, and the ray moves 1.55
            // forward in that span, from z -2 to -0.45, which is 0.05 inside the front edge.
            Camera.main.transform.rotation = Quaternion.LookRotation(new Vector3(0f, -1.5f, 1.55f));
            var root = GameStateMachine.Instance.MapEditorObject;
            var outlines = Add<OutlineManager>(parent: root);
            outlines.outlinable = outlines.gameObject.AddComponent<Outlinable>();
            outlines.outliner = outlines.gameObject.AddComponent<Outliner>();
            outlines.volume = outlines.gameObject.AddComponent<CustomPassVolume>();
            folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Add<SaveManager>().mapEditsFolder = folder;
            editor = Add<MapEditorController>(parent: root);
            editor.placedObjectsParent = new GameObject("Placed").transform;
            // The spline tool is the free look state, so the editor enters it first.
            editor.FreeLookState = tool = Add<GrindSplineToolState>(parent: editor.gameObject);
            tool.virtualCamera = Add<CinemachineVirtualCamera>(parent: tool.gameObject);
            tool.visualisationMF = Add<MeshFilter>(parent: tool.gameObject);
            tool.visualisationMR = tool.visualisationMF.gameObject.AddComponent<MeshRenderer>();
            tool.visualisationMR.sharedMaterial = new Material((Shader)null);
            mainMenu = Menu<MapEditorMainMenu>();
            loadMenu = Menu<MapEditorLoadMenu>();
            var list = loadMenu.listView = Add<MVCListView>(parent: loadMenu.gameObject);
            list.maxDepth = 2;
            list.content = Add<RectTransform>(parent: list.gameObject);
            list.itemPrefab = EngineHost.CreatePrefab("Item").AddComponent<MVCListItemView>();
            list.itemPrefab.label = Add<TextMeshProUGUI>(parent: list.itemPrefab.gameObject);
            // The frame after the request lets the editor enter its first state.
            GameStateMachine.Instance.RequestMapEditorState();
            Frames();
        }

        T Menu<T>() where T : MapEditorMenuState
        {
            var menu = Add<T>(parent: editor.gameObject);
            menu.menuCanvas = Add<Canvas>(parent: menu.gameObject);
            return menu;
        }

        static void Submit(MVCListItemView item) => item.OnSubmit(new BaseEventData(EventSystem.current));

        void Tap(int action)
        {
            pad.TapButton(action);
            // One frame so the controller reads the tap.
            Frames();
        }

        // Holds an axis for some frames.
        void Hold(int action, float value, int frames)
        {
            pad.SetAxis(action, value);
            Frames(frames);
            pad.SetAxis(action, 0f);
        }

        static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual);

        string[] Labels() => loadMenu.listView.Items.Where(i => i.gameObject.activeSelf).Select(i => i.label.text).ToArray();

        // Runs frames until the file work done off the main thread has come back.
        static void Until(System.Func<bool> done)
        {
            // At most 500 tries, each a 2 ms sleep plus a frame; unlike the GearTests helper, this
            // one fails the test if done never holds.
            for (int i = 0; i < 500 && !done(); i++)
            {
                Thread.Sleep(2);
                Frames();
            }
            Assert.True(done());
        }

        /// <summary>
        /// The tool's spline while it is being built; it is null once finished, which the tests use
        /// to check that Y took effect.
        /// </summary>
        MapEditorSplineObject Spline => tool.GetComponentInChildren<MapEditorSplineObject>();

        /// <summary>
        /// Finished splines are moved under placedObjectsParent.
        /// </summary>
        MapEditorSplineObject Placed => editor.placedObjectsParent.GetComponentInChildren<MapEditorSplineObject>();

        /// <summary>
        /// Holds the stick at 0.001 for one frame, too small a move to show in the position checks.
        /// </summary>
        void Nudge() => Hold(Action.LeftStickX, 0.001f, 1);

        // Moves the camera sideways: 12 frames of full stick are one unit.
        void Move(float units) => Hold(Action.LeftStickX, Mathf.Sign(units), Mathf.RoundToInt(Mathf.Abs(units) * 12f));

        [Fact]
        public void StatesRouteDpadAndBackThroughSubMenus()
        {
            Scene();
            Assert.Equal(tool, editor.CurrentState);
            // With nothing selected the pin is at the camera; with a selection it sits 1.5 above
            // the object, so (1, 2, 3) gives (1, 3.5, 3).
            Assert.Equal(Camera.main.transform.position, tool.MultiplayerPinPosition);
            var selected = Add<MapEditorSplineObject>();
            selected.transform.position = new Vector3(1f, 2f, 3f);
            editor.selectedObject = selected;
            Assert.Equal(new Vector3(1f, 3.5f, 3f), tool.MultiplayerPinPosition);
            // DpadUp doubles the speed factor from 1 to 2, and two DpadDown presses halve it to
            // 0.5.
            Tap(Action.DpadUp);
            Assert.Equal(2f, editor.SpeedFactor);
            Tap(Action.DpadDown);
            Tap(Action.DpadDown);
            Assert.Equal(0.5f, editor.SpeedFactor);

            editor.ChangeState(mainMenu);
            // In a menu, the Dpad no longer changes the speed.
            Tap(Action.DpadUp);
            Assert.Equal(0.5f, editor.SpeedFactor);
            Assert.True(mainMenu.menuCanvas.gameObject.activeInHierarchy);
            editor.ChangeState(loadMenu);
            // Each B goes back one state: from the load menu to the main menu, then from the main
            // menu to the tool, which hides the main menu.
            Tap(Action.B);
            Assert.Equal(mainMenu, editor.CurrentState);
            Tap(Action.B);
            Assert.Equal(tool, editor.CurrentState);
            Assert.False(mainMenu.gameObject.activeSelf);
        }

        [Fact]
        public void LoadMenuGroupsEditsByLevelAndLoadsChosenOne()
        {
            Scene();
            var levels = LevelManager.Instance;
            // Two levels known by hash, with Yard as the current one.
            levels.HashToLevelDict["aa1"] = new LevelInfo { name = "Park", hash = "aa1", path = "park" };
            levels.HashToLevelDict["bb2"] = levels.currentLevel = new LevelInfo { name = "Yard", hash = "bb2", path = "yard" };
            var spline = editor.CreateNewSpline(editor.placedObjectsParent);
            spline.AddNode(new GrindableEdgeNode(Vector3.zero, Vector3.forward, Vector3.down, Vector3.left), 0);
            spline.AddNode(new GrindableEdgeNode(Vector3.left, Vector3.forward, Vector3.down, Vector3.left), 1);
            byte[] edit = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new[] { new SplineInstanceInfo(spline) }));
            Directory.CreateDirectory(folder);
            // Edit names carry MapEdit_, then a level hash, then the edit name; zz9 matches no
            // level and Loose has no prefix.
            foreach (string name in new[] { "MapEdit_aa1_Ledge", "MapEdit_bb2_Rail", "MapEdit_zz9_Lost", "Loose" })
            {
                File.WriteAllBytes(Path.Combine(folder, name + ".json"), edit);
            }
            Object.Destroy(spline.gameObject);
            editor.ChangeState(loadMenu);
            var list = loadMenu.listView;
            Until(() => list.Items.Count > 0);

            // Three groups: index 0 is the current level (Rail), index 1 holds edits with no known
            // level (Loose, Lost), and index 2 is the other level, Park (Ledge).
            Assert.Equal(3, loadMenu.GetNumberOfItems(IndexPath.TopLevel));
            Assert.Equal(new[] { "Rail" }, Labels());
            list.UpdateList(new IndexPath(new[] { 1 }));
            Assert.Equal(new[] { "Loose", "Lost" }, Labels());
            list.UpdateList(new IndexPath(new[] { 2 }));
            Assert.Equal(new[] { "Ledge" }, Labels());
            // At depth 1 the top-level entry is submitted as a group, so the editor stays in the
            // load menu and no load starts.
            list.maxDepth = 1;
            list.UpdateList(IndexPath.TopLevel);
            Submit(list.Items[0]);
            Frames();
            Assert.Equal(loadMenu, editor.CurrentState);
            Assert.False(GameStateMachine.Instance.IsLoading);
            // Rail's file now holds broken JSON: a load starts and ends, and the editor stays in
            // the load menu.
            File.WriteAllText(Path.Combine(folder, "MapEdit_bb2_Rail.json"), "{");
            list.UpdateList(new IndexPath(new[] { 0 }));
            Submit(list.Items[0]);
            Until(() => !GameStateMachine.Instance.IsLoading);
            Assert.Equal(loadMenu, editor.CurrentState);

            // Loading Ledge returns the editor to the tool and places the saved two nodes, the
            // second at Vector3.left as created above.
            list.UpdateList(new IndexPath(new[] { 2 }));
            Submit(list.Items[0]);
            Until(() => editor.CurrentState == tool);
            // Scene never removes the folder, so the test deletes it here.
            Directory.Delete(folder, true);
            Assert.Equal(2, Placed.nodes.Count);
            Near(Vector3.left, Placed.nodes[1].center);
            Assert.False(GameStateMachine.Instance.IsLoading);
        }

        [Fact]
        public void GrindToolBuildsSplineAlongBoxEdge()
        {
            Scene();
            // A starts a spline, and one unit of movement later A adds the second node.
            Tap(Action.A);
            Move(1f);
            Tap(Action.A);
            Assert.Equal(2, Spline.nodes.Count);
            // DpadLeft removes the last node, and DpadRight restores it.
            Tap(Action.DpadLeft);
            Assert.Single(Spline.nodes);
            Tap(Action.DpadRight);
            // The width is adjusted with RB held; after the stick and trigger input it ends at
            // 0.5.
            pad.PressButton(Action.RB);
            Hold(Action.LeftStickX, 1f, 30);
            Hold(Action.RT, 1f, 3);
            pad.ReleaseButton(Action.RB);
            Frames();
            Assert.Equal(0.5f, Spline.width, 3);
            // Y finishes the spline: it leaves the tool, moves to the Grindable layer and gets a
            // mesh collider.
            Tap(Action.Y);

            Assert.Null(Spline);
            Assert.Equal(LayerUtility.Grindable, Placed.gameObject.layer);
            Assert.NotNull(Placed.GetComponent<MeshCollider>());
            Assert.Equal(2, Placed.nodes.Count);
            // The nodes lie on the box's front top edge, since y 0.5 and z -0.5 are half its
            // height and depth; edgeDir is left, widthDir forward and heightDir down.
            Near(new Vector3(1.6f, 0.5f, -0.5f), Placed.nodes[0].center);
            Near(new Vector3(0f, 0.5f, -0.5f), Placed.nodes[1].center);
            Near(Vector3.left, Placed.nodes[0].edgeDir);
            Near(Vector3.forward, Placed.nodes[0].widthDir);
            Near(Vector3.down, Placed.nodes[0].heightDir);
        }

        [Fact]
        public void StraightEndMovesAndTooCloseNodeIsNotAdded()
        {
            Scene();
            Nudge();
            Tap(Action.A);
            Move(1f);
            Tap(Action.A);
            // Moving back past the start and pressing A moves the straight end to x -1 instead of
            // adding a node.
            Move(-2f);
            Tap(Action.A);
            Assert.Equal(2, Spline.nodes.Count);
            Near(new Vector3(-1f, 0.5f, -0.5f), Spline.nodes[1].center);
            Move(1f);
            // Moving back one unit and pressing A adds a third node; pressing A again at the same
            // spot adds nothing because it is too close, and node 1 ends at x 0.
            Tap(Action.A);
            Assert.Equal(3, Spline.nodes.Count);
            Tap(Action.A);
            Assert.Equal(3, Spline.nodes.Count);
            Near(new Vector3(0f, 0.5f, -0.5f), Spline.nodes[1].center);

            // A second ledge turns 25 degrees at the box's end; A on it adds the corner's middle node first.
            Quaternion turn = Quaternion.Euler(0f, -25f, 0f);
            // end lies 0.08 from the corner along the turned edge and 0.02 across it; the node
            // lands 0.08 along the edge with the across offset dropped.
            Vector3 corner = new Vector3(-2f, 0.5f, -0.5f), end = corner + turn * new Vector3(-0.08f, 0f, 0.02f);
            var ledge = Add<BoxCollider>("Ledge");
            ledge.size = new Vector3(2f, 1f, 1f);
            // The centre offset (-0.98, -0.5, 0.5) in the turned frame puts the 2x1x1 ledge's top
            // front edge through the corner at the corner's height, spanning -1.98 to 0.02 along
            // the edge, so it overlaps the corner by 0.02.
            ledge.transform.SetPositionAndRotation(corner + turn * new Vector3(-0.98f, -0.5f, 0.5f), turn);
            tool.width = 0.3f;
            // The camera sits one unit above end and looks straight down, so it aims at end.
            tool.virtualCamera.transform.SetPositionAndRotation(end + Vector3.up, Quaternion.LookRotation(Vector3.down, Vector3.forward));
            Nudge();
            Tap(Action.A);
            Assert.Equal(5, Spline.nodes.Count);
            Near(corner + turn * new Vector3(-0.08f, 0f, 0f), Spline.nodes[4].center);
        }

        [Fact]
        public void TurnBeyondMaxAngleIsInvalidAndYNeedsTwoNodes()
        {
            // The camera at x 1.97 aims 0.03 from the box's right end, so the first node takes the
            // end edge, which runs along -forward.
            Scene(1.97f);
            Nudge();
            Tap(Action.A);
            Near(-Vector3.forward, Spline.nodes[0].edgeDir);
            // Y with a single node does nothing.
            Tap(Action.Y);
            Assert.NotNull(Spline);
            Move(-0.25f);
            // Moving onto the front edge is a 90-degree turn, more than the default maxAngle
            // allows, so no node is added; raising maxAngle to 90 lets it in.
            Tap(Action.A);
            Assert.Single(Spline.nodes);
            tool.maxAngle = 90f;
            Nudge();
            Tap(Action.A);
            Assert.Equal(2, Spline.nodes.Count);
            Tap(Action.Y);
            Assert.Null(Spline);
            Assert.Equal(2, Placed.nodes.Count);
        }

        [Fact]
        public void AxisVectorsForCombinedFlags()
        {
            // Vector sums the set flags; VectorsArray returns one unit vector per set flag in X,
            // Y, Z order, whatever order the flags were combined in, and nothing for zero.
            Assert.Equal(new Vector3(1f, 0f, 1f), (EditorAxis.X | EditorAxis.Z).Vector());
            Assert.Equal(new[] { Vector3.right, Vector3.up, Vector3.forward }, (EditorAxis.Z | EditorAxis.X | EditorAxis.Y).VectorsArray());
            Assert.Equal(new[] { Vector3.up }, EditorAxis.Y.VectorsArray());
            Assert.Empty(((EditorAxis)0).VectorsArray());
        }
    }
}
