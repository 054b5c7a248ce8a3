/*
 * Draws outlines around chosen GameObjects through one shared Outlinable. AddOutlineTo adds each
 * submesh of the target's active child MeshRenderers as an outline target and can also build a
 * hidden proxy mesh for each active child collider, so the collider's shape gets outlined too. The
 * OutlineOnly overloads first prune targets outside the given objects and then add them, while the
 * Remove methods drop targets. Every public change, and OnEnable, ends in UpdateOutliner, which
 * turns the outline components on only while at least one target exists.
 */
using System;
using System.Collections.Generic;
using EPOOutline;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

public class OutlineManager : MonoBehaviourSingleton<OutlineManager>
{
    /// <summary>
    /// The single target container: all outlines share it, so they also share its
    /// OutlineParameters.
    /// </summary>
    public Outlinable outlinable;
    /// <summary>
    /// FormerlySerializedAs lets data saved under the name hdCustomPassVolume load into this field.
    /// </summary>
    [FormerlySerializedAs("hdCustomPassVolume")]
    public UnityEngine.Rendering.HighDefinition.CustomPassVolume volume;
    public Outliner outliner;
    /// <summary>
    /// Assigned to every collider proxy renderer, so that material sets how the proxy itself looks
    /// while the outline still draws from its renderer.
    /// </summary>
    public Material invisibleMaterial;

    private void OnEnable()
    {
        UpdateOutliner();
    }

    /// <summary>
    /// Used both to name each collider proxy and, through transform.Find on the collider's object,
    /// to spot one that already exists.
    /// </summary>
    private const string outlinedColliderGOName = "OutlinePrimitiveMesh";
    public void AddOutlineTo(GameObject target, bool outlineCollider)
    {
        // Shorthand that outlines in blue.
        AddOutlineTo(target, Color.blue, outlineCollider);
    }
    public void AddOutlineTo(GameObject target, Color color, bool outlineCollider)
    {
        // Sets the color of the one shared Outlinable, so it applies to the whole outline and the
        // last call's color wins.
        outlinable.OutlineParameters.Color = color;
        // Passing false leaves out inactive children.
        foreach (var meshRenderer in target.GetComponentsInChildren<MeshRenderer>(false))
        {
            var meshFilter = meshRenderer.GetComponent<MeshFilter>();
            if (meshFilter == null)
            {
                continue;
            }
            Mesh mesh = meshFilter.sharedMesh;
            if (mesh == null)
            {
                // Falls back to the instance mesh when there is no shared mesh; the renderer is
                // skipped only if both are null.
                mesh = meshFilter.mesh;
            }
            if (mesh == null)
            {
                continue;
            }
            // Adds one target per submesh from subMeshStartIndex up to subMeshCount, e.g. start 0
            // with 3 submeshes gives submeshes 0, 1 and 2.
            for (int i = meshFilter.sharedMesh.subMeshCount, j = meshRenderer.subMeshStartIndex; j < i; j++)
            {
                outlinable.TryAddTarget(new OutlineTarget(meshRenderer, j));
            }
        }
        if (outlineCollider)
        {
            //Physics capsule
            foreach (var capsuleCollider in target.GetComponentsInChildren<CapsuleCollider>(false))
            {
                //Outline implementation
                if (capsuleCollider.transform.Find(outlinedColliderGOName))
                {
                    // The collider already has a proxy child, so no second one is built.
                    continue;
                }
                var outlineRenderer = GameObject.CreatePrimitive(PrimitiveType.Capsule);
                outlineRenderer.name = outlinedColliderGOName;
                var collider = outlineRenderer.GetComponent<Collider>();
                if (collider != null)
                {
                    // The primitive comes with its own collider; destroying it keeps the proxy out
                    // of physics.
                    Destroy(collider);
                }
                var meshRenderer = outlineRenderer.GetComponent<MeshRenderer>();
                meshRenderer.sharedMaterial = invisibleMaterial;

                outlineRenderer.transform.SetParent(capsuleCollider.transform);
                outlineRenderer.transform.localPosition = capsuleCollider.center;
                // Unity's capsule primitive is 1 unit wide and 2 tall, so width is radius*2 and
                // the Y scale is height/2, e.g. radius 0.5 and height 2 give scale (1, 1, 1).
                outlineRenderer.transform.localScale = new Vector3(capsuleCollider.radius * 2, capsuleCollider.height / 2, capsuleCollider.radius * 2);
                // direction is the capsule's axis (0 = X, 1 = Y, 2 = Z); the primitive lies along
                // Y, so it turns 90° about Z for X and 90° about X for Z.
                switch (capsuleCollider.direction)
                {
                    case 0:
                        {
                            outlineRenderer.transform.localRotation = Quaternion.Euler(0, 0, 90);
                            break;
                        }
                    case 2:
                        {
                            outlineRenderer.transform.localRotation = Quaternion.Euler(90, 0, 0);
                            break;
                        }
                    default:
                        {
                            outlineRenderer.transform.localRotation = Quaternion.identity;
                            break;
                        }
                }
                outlinable.TryAddTarget(new OutlineTarget(meshRenderer, 0));
            }
            //Physics sphere
            foreach (var sphereCollider in target.GetComponentsInChildren<SphereCollider>(false))
            {
                //Outline implementation
                if (sphereCollider.transform.Find(outlinedColliderGOName))
                {
                    continue;
                }
                var outlineRenderer = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                outlineRenderer.name = outlinedColliderGOName;
                var collider = outlineRenderer.GetComponent<Collider>();
                if (collider != null)
                {
                    Destroy(collider);
                }
                var meshRenderer = outlineRenderer.GetComponent<MeshRenderer>();
                meshRenderer.sharedMaterial = invisibleMaterial;

                outlineRenderer.transform.SetParent(sphereCollider.transform);
                outlineRenderer.transform.localPosition = sphereCollider.center;
                // The sphere primitive has a diameter of 1, so each axis scales by radius*2.
                outlineRenderer.transform.localScale = new Vector3(sphereCollider.radius * 2, sphereCollider.radius * 2, sphereCollider.radius * 2);
                outlinable.TryAddTarget(new OutlineTarget(meshRenderer, 0));
            }
            //Physics box
            foreach (var boxCollider in target.GetComponentsInChildren<BoxCollider>(false))
            {
                //Outline implementation
                if (boxCollider.transform.Find(outlinedColliderGOName))
                {
                    continue;
                }
                var outlineRenderer = GameObject.CreatePrimitive(PrimitiveType.Cube);
                outlineRenderer.name = outlinedColliderGOName;
                var collider = outlineRenderer.GetComponent<Collider>();
                if (collider != null)
                {
                    Destroy(collider);
                }
                var meshRenderer = outlineRenderer.GetComponent<MeshRenderer>();
                meshRenderer.sharedMaterial = invisibleMaterial;

                outlineRenderer.transform.SetParent(boxCollider.transform);
                outlineRenderer.transform.localPosition = boxCollider.center;
                outlineRenderer.transform.localRotation = Quaternion.identity;
                // The cube primitive is 1 unit per side, so the box size works directly as the
                // scale.
                outlineRenderer.transform.localScale = boxCollider.size;
                outlinable.TryAddTarget(new OutlineTarget(meshRenderer, 0));
            }
            //Physics mesh
            foreach (var meshCollider in target.GetComponentsInChildren<MeshCollider>(false))
            {
                //Outline implementation
                if (meshCollider.transform.Find(outlinedColliderGOName))
                {
                    continue;
                }
                // No primitive fits a mesh collider, so an empty object with a MeshFilter and
                // MeshRenderer is built instead.
                var outlineMeshGameObject = new GameObject(outlinedColliderGOName, typeof(MeshFilter), typeof(MeshRenderer))
                {
                    name = outlinedColliderGOName
                };
                var collider = outlineMeshGameObject.GetComponent<Collider>();
                if (collider != null)
                {
                    Destroy(collider);
                }

                // Shares the collider's mesh rather than copying it.
                outlineMeshGameObject.GetComponent<MeshFilter>().sharedMesh = meshCollider.sharedMesh;

                var meshRenderer = outlineMeshGameObject.GetComponent<MeshRenderer>();
                meshRenderer.sharedMaterial = invisibleMaterial;

                outlineMeshGameObject.transform.SetParent(meshCollider.transform);
                // An identity local transform places the proxy exactly on the collider, since a
                // MeshCollider uses its own transform.
                outlineMeshGameObject.transform.localPosition = Vector3.zero;
                outlineMeshGameObject.transform.localRotation = Quaternion.identity;
                outlineMeshGameObject.transform.localScale = Vector3.one;
                outlinable.TryAddTarget(new OutlineTarget(meshRenderer, 0));
            }
        }

        // Turns the outline components on now that targets may exist.
        UpdateOutliner();
    }
    public void OutlineOnly(IEnumerable<GameObject> targets, bool outlineCollider = false)
    {
        OutlineOnly(targets, Color.blue, outlineCollider);
    }
    public void OutlineOnly(IEnumerable<GameObject> targets, Color color, bool outlineCollider = false)
    {
        // Pruning runs before the adds, so the targets added below survive this call.
        outlinable.RemoveTargetsNotChildOf(targets);
        foreach (var target in targets)
        {
            AddOutlineTo(target, color, outlineCollider);
        }
        UpdateOutliner();
    }
    public void OutlineOnly(GameObject target, bool outlineCollider = false)
    {
        OutlineOnly(target, Color.blue, outlineCollider);
    }
    public void OutlineOnly(GameObject target, Color color, bool outlineCollider = false)
    {
        outlinable.RemoveTargetsNotChildOf(target);
        AddOutlineTo(target, color, outlineCollider);
        UpdateOutliner();
    }
    public void RemoveAllOutlines()
    {
        outlinable.RemoveAll();
        UpdateOutliner();
    }
    /// <summary>
    /// Removes outlines on each object in turn, then updates the components once more at the end.
    /// </summary>
    public void RemoveOutlinesOn(IEnumerable<GameObject> gameObjects)
    {
        foreach (var obj in gameObjects)
        {
            RemoveOutlineOn(obj);
        }
        UpdateOutliner();
    }
    public void RemoveOutlineOn(GameObject gameObject)
    {
        outlinable.RemoveTargetsChildOf(gameObject);
        UpdateOutliner();
    }
    /// <summary>
    /// Keeps the outliner, the outlinable and the custom pass volume enabled only while targets
    /// exist, e.g. after RemoveAllOutlines the count is 0 and all three are turned off.
    /// </summary>
    private void UpdateOutliner()
    {
        var anyTargets = outlinable.OutlineTargets.Count > 0;
        outliner.enabled = anyTargets;
        outlinable.enabled = anyTargets;
        volume.enabled = anyTargets;
    }

    private List<OutlineTarget> outlineTargets = new List<OutlineTarget>();
}
