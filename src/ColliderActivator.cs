/*
 * Enables the listed colliders only while trigger contact with this object persists, and keeps
 * them enabled while the player is bailed. Every HeightUpdateDeltaTime seconds the capsule is
 * resized to fit the HeightReferences. OnTriggerStay sets triggerThisFrame during the physics
 * step. The next FixedUpdate reads and clears it, so the colliders switch off on the first step
 * with no contact.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(CapsuleCollider))]
public class ColliderActivator : MonoBehaviour {

    public Transform[] HeightReferences;
    public List<Collider> colliders;

    public float HeightUpdateDeltaTime = 0.25f;

    public bool IsTriggered;
    private float nextHeightUpdateTime;
    private bool triggerThisFrame;
    private float maxRefDist;

    private CapsuleCollider capsule;

    void Awake()
    {
        capsule = GetComponent<CapsuleCollider>();
    }

    void Start()
    {
        // Recalculate center of mass for all colliders
        foreach (Collider col in colliders)
        {
            Rigidbody rb = col.GetComponent<Rigidbody>();
            if (rb != null)
            {
                // Forces Unity to recalculate body properties
                rb.centerOfMass = rb.centerOfMass;
                rb.inertiaTensor = rb.inertiaTensor;
                rb.inertiaTensorRotation = rb.inertiaTensorRotation;
            }
        }
    }

    void FixedUpdate()
    {
        // Always active when bailed
        if (PlayerController.Instance.respawn.bail.bailed)
        {
            // While bailed, the colliders stay on and contact is not checked. Once the bail ends,
            // the first step without contact turns them off.
            if (!IsTriggered)
            {
                IsTriggered = true;
                colliders.ForEach(c => c.enabled = true);
            }
            return;
        }

        // Stable trigger detection
        if (Time.time > nextHeightUpdateTime)
            UpdateHeight();

        if (IsTriggered != triggerThisFrame)
        {
            IsTriggered = triggerThisFrame;

            colliders.ForEach(c => c.enabled = IsTriggered);
        }
        triggerThisFrame = false;
    }

    void UpdateHeight()
    {
        maxRefDist = 0f;
        foreach (Transform refT in HeightReferences)
        {
            // InverseTransformPoint puts each reference in this object's local space, and the
            // largest absolute y wins. For example, local y values of 0.8 and -1.1 give maxRefDist
            // 1.1 and a capsule height of 2.2.
            maxRefDist = Mathf.Max(maxRefDist, Mathf.Abs(transform.InverseTransformPoint(refT.position).y));
        }
        capsule.height = maxRefDist * 2f;

        nextHeightUpdateTime = Time.time + HeightUpdateDeltaTime;
    }

    void OnTriggerStay(Collider other)
    {
        triggerThisFrame = true;
    }
}
