/*
 * Drives a free-flying camera tool for building grind splines. Each frame, Update reads the sticks
 * and triggers. With RB released it moves the virtual camera; with RB held it resizes the edge
 * profile and auto-extends the selected spline. It then casts a ray from the camera centre. After
 * any movement, CheckRaycasts detects an edge at the hit, checks it against the selected spline
 * with IsNodeValid, and colours a preview mesh green, blue or red. Pressing A selects a hovered
 * spline or adds the previewed node, creating a new spline first if none is selected. Y finalizes
 * a spline of two or more nodes.
 */
using Cinemachine;
using SkaterXL.Core;
using SkaterXL.Map;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

namespace MapEditor
{
    public class GrindSplineToolState : MapEditorState
    {
        /// <summary>
        /// Camera translation speed per second at full stick, further scaled by SpeedFactor in
        /// MoveCamera.
        /// </summary>
        public float moveSpeed = 5f;

        /// <summary>
        /// Degrees per second of yaw and pitch at full stick, scaled by SpeedFactor.
        /// </summary>
        public float rotateSpeed = 20f;

        /// <summary>
        /// Profile units gained per second at full left stick while RB is held; width follows the x
        /// axis and height the y axis.
        /// </summary>
        public float widthChangeSpeed = 0.2f;
        public float heightChangeSpeed = 0.2f;

        /// <summary>
        /// Width and height of the edge profile, passed to every edge detection and mesh update;
        /// Update keeps both at 0.01 or more.
        /// </summary>
        public float width = 0.4f;

        public float height = 0.2f;

        public float length = 2f;

        /// <summary>
        /// Passed to GrindableEdgeNode.GenerateMesh when building the preview mesh.
        /// </summary>
        public float pointerLength = 0.05f;

        /// <summary>
        /// Step length probed ahead of a spline end when auto-extending, also used as both ray
        /// lengths there and as the largest distance at which a corner node is added.
        /// </summary>
        public float autoDetectionDelta = 0.2f;

        /// <summary>
        /// Largest distance of an end node from the line through the new node and the next node
        /// over for which AddNode moves that end node instead of adding one.
        /// </summary>
        public float precision = 0.01f;

        /// <summary>
        /// Largest angle in degrees IsNodeValid accepts between neighbouring edge directions and
        /// between the step direction and the neighbour's edge.
        /// </summary>
        [Range(0f, 90f)]
        public float maxAngle = 30f;

        /// <summary>
        /// Preview mesh, placed at the crosshair hit and rebuilt for each valid edge; UpdateSizes
        /// rewrites its shared vertices.
        /// </summary>
        public MeshFilter visualisationMF;

        public MeshRenderer visualisationMR;

        public CinemachineVirtualCamera virtualCamera;



        private Vector2 leftStick;

        private Vector2 rightStick;

        /// <summary>
        /// Positive when RT is pressed further than LT; drives vertical camera movement and the
        /// auto-extend direction.
        /// </summary>
        private float RTminusLT;

        private bool RBPressed;

        private bool toRight;

        /// <summary>
        /// Last detected edge that passed IsNodeValid, or null, in which case A adds nothing;
        /// currentNodeIndex is its insertion index in the selected spline.
        /// </summary>
        private GrindableEdgeNode currentNode;
        private int currentNodeIndex;

        /// <summary>
        /// Set by movement or resizing; CheckRaycasts runs only while it is true, so edge detection
        /// is skipped while the view is still.
        /// </summary>
        private bool didMove;

        private Ray screenRay;
        private RaycastHit screenRayHit;
        private bool screenRayDidHit;

        private MapEditorSplineObject selectedSpline;

        public override bool NeedsNoSelectedObject => true;

        /// <summary>
        /// Hands control to the tool's own virtual camera at the main camera's pose and resets the
        /// preview transform; setting didMove forces detection on the first Update.
        /// </summary>
        public override void Enter(MapEditorState previousState)
        {
            virtualCamera.gameObject.SetActive(true);
            virtualCamera.ForceCameraPosition(Camera.main.transform.position, Camera.main.transform.rotation);
            visualisationMF.transform.position = Vector3.zero;
            visualisationMF.transform.rotation = Quaternion.identity;
            visualisationMF.transform.localScale = Vector3.one;
            didMove = true;
        }

        public override void Exit(MapEditorState nextState)
        {
            // Clears any blue hover outline left by Update.
            OutlineManager.Instance.RemoveAllOutlines();
            virtualCamera.gameObject.SetActive(false);
        }

        /// <summary>
        /// Marks the current node's centre and the ends of its width and height directions as
        /// editor gizmos.
        /// </summary>
        private void OnDrawGizmos()
        {
            if(currentNode != null)
            {
                Gizmos.DrawSphere(currentNode.center + currentNode.widthDir * width, 0.1f);
                Gizmos.DrawSphere(currentNode.center, 0.1f);
                Gizmos.DrawSphere(currentNode.center + currentNode.heightDir * height, 0.1f);
            }
        }

        public void Update()
        {
            // All input is ignored while the quick selection menu is open, so the camera and
            // spline stay untouched.
            if (QuickSelectionController.IsOpen)
                return;

            this.leftStick = PlayerController.Instance.inputController.player.GetAxis2D("LeftStickX", "LeftStickY");
            this.rightStick = PlayerController.Instance.inputController.player.GetAxis2D("RightStickX", "RightStickY");

            this.RTminusLT = PlayerController.Instance.inputController.player.GetAxis("RT") - PlayerController.Instance.inputController.player.GetAxis("LT");
            this.RBPressed = PlayerController.Instance.inputController.player.GetButton(RewiredConsts.Action.RB);

            // Holding RB changes the meaning of the controls: the left stick resizes and the
            // triggers auto-extend, and the camera stays still.
            if (this.RBPressed)
            {
                if (leftStick.magnitude > 0.001f)
                {
                    // For example, width 0.4 with the stick fully right, speed 0.2 and a 0.5 s
                    // frame becomes 0.4 + 1 × 0.2 × 0.5 = 0.5.
                    this.width = Mathf.Max(0.01f, this.width + this.leftStick.x * widthChangeSpeed * Time.unscaledDeltaTime);
                    this.height = Mathf.Max(0.01f, this.height + this.leftStick.y * heightChangeSpeed * Time.unscaledDeltaTime);

                    UpdateSizes(width, height);

                    didMove = true;
                }

                //Try auto expanding from the end
                if (this.selectedSpline != null && this.selectedSpline.nodes.Count > 0 && !Mathf.Approximately(0, this.RTminusLT))
                {
                    float dir = Mathf.Sign(this.RTminusLT);
                    //flip direction if we are facing in the opposite direction from the camera
                    if (Vector3.Dot(this.virtualCamera.transform.right, (this.selectedSpline.nodes[this.selectedSpline.nodes.Count - 1].center - this.selectedSpline.nodes[0].center)) < 0)
                        dir *= -1;

                    GrindableEdgeNode lastNodeInSpline;
                    // A positive direction extends from the last node, a negative one from the
                    // first.
                    if (dir > 0)
                        lastNodeInSpline = this.selectedSpline.nodes[this.selectedSpline.nodes.Count - 1];
                    else
                        lastNodeInSpline = this.selectedSpline.nodes[0];

                    // Probes one step past the end along its edge direction; with delta 0.2 and
                    // SpeedFactor 1 the probe sits 0.2 beyond the end node.
                    GrindableEdgeNode nextNode = GrindableEdgeDetection.DetectEdge(lastNodeInSpline.center + lastNodeInSpline.edgeDir * dir * this.autoDetectionDelta * SpeedFactor, lastNodeInSpline.edgeDir, width, height, lastNodeInSpline.widthDir);

                    if (nextNode != null)
                    {
                        this.AddNode(nextNode, true);
                        FocusEdge(nextNode);
                    }
                    else
                    {
                        //if we didn't find anything, detect geomtery on the current edge and add a node
                        Vector3 rayPos = lastNodeInSpline.center + lastNodeInSpline.widthDir * 0.5f * width;
                        // The upper ray runs from 0.1 above the end along the extension and finds
                        // geometry blocking the way. The bottom ray starts 0.1 below the probe
                        // point and runs back toward the end, finding where the surface under the
                        // edge stops.
                        Ray upperRay = new Ray(rayPos + Vector3.up * 0.1f, lastNodeInSpline.edgeDir * dir);
                        Ray bottomRay = new Ray(rayPos + lastNodeInSpline.edgeDir * dir * this.autoDetectionDelta - Vector3.up * 0.1f, -lastNodeInSpline.edgeDir * dir);
                        if (Physics.Raycast(upperRay, out RaycastHit resultUpper, this.autoDetectionDelta, LayerUtility.GroundMask))
                        {
                            // Detects just short of the blocking hit, 0.01 before it.
                            nextNode = GrindableEdgeDetection.DetectEdge(lastNodeInSpline.center + lastNodeInSpline.edgeDir * dir * (resultUpper.distance - 0.01f), lastNodeInSpline.edgeDir, width, height, lastNodeInSpline.widthDir);

                            if (nextNode != null)
                            {
                                this.AddNode(nextNode, true);
                                FocusEdge(nextNode);
                            }
                        }
                        else if (Physics.Raycast(bottomRay, out RaycastHit resultBottom, this.autoDetectionDelta, LayerUtility.GroundMask))
                        {
                            // The hit lies delta − distance from the end; for delta 0.2 and
                            // distance 0.05 detection runs at 0.14, and the next line shifts the
                            // node by 0.01 to sit on 0.15.
                            nextNode = GrindableEdgeDetection.DetectEdge(lastNodeInSpline.center + lastNodeInSpline.edgeDir * dir * (this.autoDetectionDelta - resultBottom.distance - 0.01f), lastNodeInSpline.edgeDir, width, height, lastNodeInSpline.widthDir);

                            if (nextNode != null)
                            {
                                nextNode.center += lastNodeInSpline.edgeDir * dir * 0.01f;
                                this.AddNode(nextNode, true);
                                FocusEdge(nextNode);
                            }
                        }
                    }
                }
            }
            else
            {
                // The camera moves only while RB is released.
                MoveCamera();
            }

            //Raycast from crosshair
            this.screenRay = new Ray(virtualCamera.transform.position, virtualCamera.transform.forward);
            this.screenRayDidHit = Physics.Raycast(screenRay, out this.screenRayHit, mapEditor.raycastDist, LayerUtility.GroundMask);

            // didMove is cleared after a check unless RB is held, so while resizing the preview is
            // refreshed every frame.
            if (didMove)
                CheckRaycasts();
            didMove &= this.RBPressed;

            // Hovering existing splines is only possible with no spline selected.
            if (selectedSpline == null && this.screenRayDidHit)
            {
                var spline = this.screenRayHit.collider.GetComponent<MapEditorSplineObject>();

                if(spline == null)
                {
                    // When the first hit is not a spline, a second ray continues from that hit
                    // point in the same direction and replaces screenRayHit, so a spline just
                    // behind a surface can still be picked.
                    if (Physics.Raycast(this.screenRayHit.point, this.screenRay.direction, out this.screenRayHit, mapEditor.raycastDist, LayerUtility.GroundMask))
                        spline = this.screenRayHit.collider.GetComponent<MapEditorSplineObject>();
                }

                if(spline != null)
                {
                    OutlineManager.Instance.OutlineOnly(this.screenRayHit.collider.gameObject, Color.blue, true);

                    if(PlayerController.Instance.inputController.player.GetButtonDown(RewiredConsts.Action.A))
                    {
                        this.selectedSpline = spline;
                        // Clearing currentNode stops the same A press from also adding a node in
                        // the block below.
                        this.currentNode = null;
                    }
                }
                else
                {
                    OutlineManager.Instance.RemoveAllOutlines();
                }
            }
            else
                OutlineManager.Instance.RemoveAllOutlines();

            if (this.currentNode != null)
            {
                if(PlayerController.Instance.inputController.player.GetButtonDown(RewiredConsts.Action.A))
                {
                    if(this.selectedSpline == null)
                    {
                        // A new spline is parented to this tool's transform until Y moves it under
                        // placedObjectsParent.
                        this.selectedSpline = this.mapEditor.CreateNewSpline(transform);

                        this.selectedSpline.UpdateSizes(this.width, this.height);
                    }


                    this.AddNode(this.currentNode, this.currentNodeIndex, false, true);
                }
            }

            // Y finalizes only a spline of at least two nodes: it makes it grindable, reparents it
            // and deselects it so the next A starts a new spline.
            if (this.selectedSpline != null && selectedSpline.nodes.Count > 1)
            {
                if(PlayerController.Instance.inputController.player.GetButtonDown(RewiredConsts.Action.Y))
                {
                    this.selectedSpline.MakeGrindable(true);
                    this.selectedSpline.transform.SetParent(mapEditor.placedObjectsParent);
                    this.selectedSpline = null;
                }
            }
        }

        /// <summary>
        /// Keeps the camera's rotation and backs it off along its forward axis, so the edge sits at
        /// the screen centre, 5 units away by default.
        /// </summary>
        private void FocusEdge(GrindableEdgeNode edge, float distance = 5f)
        {
            this.virtualCamera.transform.position = edge.center - this.virtualCamera.transform.forward * distance;
        }

        /// <summary>
        /// Treats the preview mesh's vertices as triples of width end, anchor and height end. It
        /// rescales each end along its own direction to the new width or height; an end 0.4 from
        /// its anchor becomes 0.6 away for width 0.6. It writes back to sharedMesh, so every
        /// renderer using that mesh changes.
        /// </summary>
        private void UpdateSizes(float width, float height)
        {
            if (selectedSpline != null)
                selectedSpline.UpdateSizes(width, height);

            //Update visualisation mesh
            Vector3[] visMeshVertices = this.visualisationMF.sharedMesh.vertices;
            for (int i = 0; i < visMeshVertices.Length / 3; i++)
            {
                visMeshVertices[i * 3] = visMeshVertices[i * 3 + 1] + ((visMeshVertices[i * 3] - visMeshVertices[i * 3 + 1]).normalized * width);
                visMeshVertices[i * 3 + 2] = visMeshVertices[i * 3 + 1] + ((visMeshVertices[i * 3 + 2] - visMeshVertices[i * 3 + 1]).normalized * height);
            }
            this.visualisationMF.sharedMesh.vertices = visMeshVertices;
        }

        private void CheckRaycasts()
        {
            
            // The preview follows the crosshair only while the ray hits ground.
            if (this.screenRayDidHit)
            {
                this.visualisationMF.gameObject.SetActive(true);
                this.visualisationMF.transform.position = this.screenRayHit.point;


                // currentNodeIndex is refreshed only when a spline is selected; IsNodeValid then
                // reads both fields.
                this.currentNode = GrindableEdgeDetection.DetectEdge(this.screenRay, this.screenRayHit, this.width, this.height);

                if (selectedSpline != null)
                    this.currentNodeIndex = selectedSpline.GetNodeIndex(this.currentNode);

                if (IsNodeValid(this.currentNode))
                {
                    // GenerateMesh gets the current shared mesh to reuse; green means a new spline
                    // would start here, blue means the node would join the selected one.
                    this.visualisationMF.sharedMesh = GrindableEdgeNode.GenerateMesh(this.currentNode, this.width, this.height, this.pointerLength, this.visualisationMF.sharedMesh, this.visualisationMF.transform);


                    if (this.selectedSpline == null)
                        this.visualisationMR.material.SetColor("_Color", Color.green);
                    else
                    {
                        this.visualisationMR.material.SetColor("_Color", Color.blue);

                        if(this.selectedSpline.nodes.Count > 0)
                            selectedSpline.UpdateMeshWithExtraNode(this.currentNode, this.currentNodeIndex);
                    }
                    // Returning here keeps that preview; every other path falls through and clears
                    // it.
                    return;
                }
                else
                {
                    // An invalid edge turns red and clears currentNode, so A adds nothing.
                    this.visualisationMR.material.SetColor("_Color", Color.red);

                    if (this.selectedSpline != null)
                        this.selectedSpline.UpdateMeshIfShowingPreview();

                    this.currentNode = null;
                }
            }
            else
            {
                this.visualisationMF.gameObject.SetActive(false);
                this.currentNode = null;
            }    

            if (this.selectedSpline != null)
                selectedSpline.UpdateMeshIfShowingPreview();

        }

        /// <summary>
        /// Rejects null. With no spline selected, or an empty one, any other node passes. Otherwise
        /// it compares this.currentNode with the node before currentNodeIndex, or with node 0 when
        /// prepending. It fails on a sideways offset from the neighbour's edge line over 0.4, an
        /// edge direction turned more than maxAngle, or a step direction more than maxAngle off the
        /// neighbour's edge. For example, a neighbour edge along x and a centre 1 ahead and 0.5
        /// sideways gives an offset of 0.5, so the node is rejected.
        /// </summary>
        public bool IsNodeValid(GrindableEdgeNode node)
        {
            if (node == null)
                return false;

            //Check Width, height and direction
            if (this.selectedSpline != null && this.selectedSpline.nodes.Count > 0)
            {
                var neighborNode = this.selectedSpline.nodes[currentNodeIndex <= 0 ? 0 : currentNodeIndex - 1]; // -1 to if index prepends spline, in which case index and index - 1 are 0

                if (Vector3.ProjectOnPlane(this.currentNode.center - neighborNode.center, neighborNode.edgeDir).magnitude > 0.4f ||
                Vector3.Angle(this.currentNode.edgeDir, neighborNode.edgeDir) > this.maxAngle ||
                Vector3.Angle((this.currentNode.center - neighborNode.center) * (currentNodeIndex <= 0 ? -1 : 1) /*if prepend flip*/, neighborNode.edgeDir) > this.maxAngle)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Inserts at the index GetNodeIndex picks; a spline must be selected.
        /// </summary>
        public void AddNode(GrindableEdgeNode currentNode, bool checkForMiddleNode = true)
        {
            this.AddNode(currentNode, this.selectedSpline.GetNodeIndex(currentNode), false, checkForMiddleNode);
        }

        /// <summary>
        /// The end checks run only with more than one node. When isRedo is true no undo entry is
        /// recorded, and the paths that move an end node return without recording either.
        /// </summary>
        public void AddNode(GrindableEdgeNode currentNode, int index, bool isRedo = false, bool checkForMiddleNode = true)
        {
            if (this.selectedSpline.nodes.Count > 1)
            {
                //Check if this point is to close to the currentNode
                if ((this.selectedSpline.nodes[Mathf.Min(index, selectedSpline.nodes.Count - 1)].center - currentNode.center).magnitude < 0.001f)
                {
                    Debug.Log("New Node to close to existing one. Won't add it");
                    return;
                }

                //Check if the -Point is in the same direction as the currentNode
                if (index == 0)
                {
                    if (checkForMiddleNode)
                    {
                        if (!CheckForMiddleEdgeNode(currentNode, this.selectedSpline.nodes[0]))
                        {
                            // The projection measures how far node 0 lies from the line through
                            // the new node and node 1; under precision the old end is collinear
                            // and is replaced, extending the spline instead of adding a point.
                            if (Vector3.ProjectOnPlane(this.selectedSpline.nodes[0].center - currentNode.center, this.selectedSpline.nodes[1].center - currentNode.center).magnitude < this.precision)
                            {
                                Debug.Log("Moved Node instead of adding new");
                                this.selectedSpline.nodes[0] = currentNode;

                                this.selectedSpline.UpdateMesh();
                                return;
                            }
                        }
                    }
                }

                //Check if the -Point is in the same direction as the currentNode
                if (index == this.selectedSpline.nodes.Count && checkForMiddleNode)
                {
                    if (!CheckForMiddleEdgeNode(currentNode, this.selectedSpline.nodes[this.selectedSpline.nodes.Count - 1]))
                    {
                        if (Vector3.ProjectOnPlane(this.selectedSpline.nodes[this.selectedSpline.nodes.Count - 1].center - currentNode.center, this.selectedSpline.nodes[this.selectedSpline.nodes.Count - 2].center - currentNode.center).magnitude < this.precision)
                        {
                            Debug.Log("Moved Node instead of adding new");
                            this.selectedSpline.nodes[this.selectedSpline.nodes.Count - 1] = currentNode;

                            this.selectedSpline.UpdateMesh();
                            return;
                        }
                    }
                    else
                        index = this.selectedSpline.nodes.Count; // the middle node was appended first
                }
            }

            this.selectedSpline.AddNode(currentNode, index);

            if(!isRedo)
                mapEditor.undoSystem.OnAddedGrindSplineNode(currentNode, index, this.selectedSpline);
        }

        /// <summary>
        /// Returns true only when it inserted a separate corner node. The planes through each
        /// centre are intersected using height directions if those differ by more than 1 degree,
        /// otherwise width directions, and lineStart is taken from the intersection line. It
        /// continues only if that point is nearer the new node than the neighbour is and more than
        /// 0.05 from both centres. An edge detected there is merged into whichever node's direction
        /// it nearly matches (dot above 0.999), or added as its own node if within
        /// autoDetectionDelta of the new node.
        /// </summary>
        private bool CheckForMiddleEdgeNode(GrindableEdgeNode newNode, GrindableEdgeNode neighborNode)
        {
            if (Vector3.Angle(newNode.heightDir, neighborNode.heightDir) > 1f)
            {
                if (Mathd.GetPlaneIntersectionLine(out Vector3 lineStart, out Vector3 lineEnd, newNode.center, newNode.heightDir, neighborNode.center, neighborNode.heightDir, 0.5f))
                {
                    if((newNode.center - lineStart).magnitude < (newNode.center - neighborNode.center).magnitude)
                    {

                        if ((newNode.center - lineStart).magnitude > 0.05f)
                        {
                            if ((neighborNode.center - lineStart).magnitude > 0.05f)
                            {
                                GrindableEdgeNode middleNode = GrindableEdgeDetection.DetectEdge(lineStart, newNode.edgeDir, this.width, this.height, newNode.widthDir);

                                if (middleNode != null)
                                {
                                    if (Vector3.Dot(newNode.edgeDir, middleNode.edgeDir) > 0.999f)
                                    {
                                        MergeEdgeNodes(newNode, middleNode);
                                        //i like this case

                                        return false;
                                    }
                                    else if (Vector3.Dot(neighborNode.edgeDir, middleNode.edgeDir) > 0.999f)
                                    {
                                        MergeEdgeNodes(neighborNode, middleNode); ;
                                        //also like this
                                    }
                                    else
                                    {
                                        if ((middleNode.center - newNode.center).magnitude < autoDetectionDelta)
                                        {
                                            Debug.Log("Adding middle Edge because widthDir Angle != 0. distance between middle and newNode: " + (middleNode.center - newNode.center).magnitude);
                                            AddNode(middleNode, false);
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (Vector3.Angle(newNode.widthDir, neighborNode.widthDir) > 1f)
                {
                    if (Mathd.GetPlaneIntersectionLine(out Vector3 lineStart, out Vector3 lineEnd, newNode.center, newNode.widthDir, neighborNode.center, neighborNode.widthDir, 0.5f))
                    {
                        if ((newNode.center - lineStart).magnitude < (newNode.center - neighborNode.center).magnitude)
                        {

                            if ((newNode.center - lineStart).magnitude > 0.05f)
                            {
                                if ((neighborNode.center - lineStart).magnitude > 0.05f)
                                {
                                    GrindableEdgeNode middleNode = GrindableEdgeDetection.DetectEdge(lineStart, newNode.edgeDir, this.width, this.height, newNode.widthDir);

                                    if (middleNode != null)
                                    {
                                        if (Vector3.Dot(newNode.edgeDir, middleNode.edgeDir) > 0.999f)
                                        {
                                            MergeEdgeNodes(newNode, middleNode);

                                            return false;
                                        }
                                        else if (Vector3.Dot(neighborNode.edgeDir, middleNode.edgeDir) > 0.999f)
                                        {
                                            MergeEdgeNodes(neighborNode, middleNode); ;
                                        }
                                        else
                                        {
                                            if ((middleNode.center - newNode.center).magnitude < autoDetectionDelta)
                                            {
                                                Debug.Log("Adding middle Edge because widthDir Angle != 0. distance between middle and newNode: " + (middleNode.center - newNode.center).magnitude);
                                                AddNode(middleNode, false);
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Moves the existing node onto the target in place and averages each direction as a
        /// normalized sum, so (1,0,0) and (0,1,0) give about (0.707,0.707,0).
        /// </summary>
        private static void MergeEdgeNodes(GrindableEdgeNode existing, GrindableEdgeNode target)
        {
            existing.center = target.center;
            existing.widthDir = (target.widthDir + existing.widthDir).normalized;
            existing.heightDir = (target.heightDir + existing.heightDir).normalized;
        }

        public void RemoveNode(GrindableEdgeNode node)
        {
            this.selectedSpline.RemoveNode(node);
        }

        private void SearchMesh(Mesh mesh, int refA, int refB, int refC)
        {
            List<int> toRemove = new List<int>();

            for (int i = 0; i < mesh.triangles.Length / 3; i++)
            {
                int a = mesh.triangles[i * 3];
                int b = mesh.triangles[i * 3 + 1];
                int c = mesh.triangles[i * 3 + 2];

                bool abIsAB = a == refA && b == refB || b == refA && a == refB;
                bool abIsAC = a == refA && b == refC || b == refA && a == refC;
                bool abIsBC = a == refB && b == refC || b == refB && a == refC;

                bool acIsAB = a == refA && c == refB || c == refA && a == refB;
                bool acIsAC = a == refA && c == refC || c == refA && a == refC;
                bool acIsBC = a == refB && c == refC || c == refB && a == refC;
                bool acMatches = acIsAB | acIsAC | acIsBC;

                bool bcIsAB = b == refA && c == refB || c == refA && b == refB;
                bool bcIsAC = b == refA && c == refC || c == refA && b == refC;
                bool bcIsBC = b == refB && c == refC || c == refB && b == refC;
                bool bcMatches = bcIsAB | bcIsAC | bcIsBC;

                bool anyMatch = acMatches | acMatches | bcMatches;
            }
        }

        /// <summary>
        /// Sticks and triggers map to camera-local x, y and z, scaled by unscaled delta time so the
        /// camera still moves when time scale is 0. At speed 5, SpeedFactor 1 and a 0.1 s frame,
        /// full forward moves 0.5 units.
        /// </summary>
        public void MoveCamera()
        {
            Vector3 moveVec = this.virtualCamera.transform.TransformDirection(new Vector3(this.leftStick.x, this.RTminusLT, this.leftStick.y) * this.moveSpeed * SpeedFactor * Time.unscaledDeltaTime);
            float rotY = this.rightStick.x * this.rotateSpeed * SpeedFactor * Time.unscaledDeltaTime;
            float rotX = -this.rightStick.y * this.rotateSpeed * SpeedFactor * Time.unscaledDeltaTime;

            didMove |= !(Mathf.Approximately(0, moveVec.magnitude) && Mathf.Approximately(0, rotX) && Mathf.Approximately(0, rotY));

            this.virtualCamera.transform.position += moveVec;
            // Yaw is applied around world up on the left and pitch around the local x axis on the
            // right, so the view never gains roll.
            this.virtualCamera.transform.rotation = Quaternion.Euler(0, rotY, 0) * this.virtualCamera.transform.rotation * Quaternion.Euler(rotX, 0, 0);

        }
    }
}
