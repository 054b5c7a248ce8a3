/*
 * Pulls every Rigidbody in the scene toward this object with a force of fixed size each physics
 * step, and rescans the scene every ten frames.
 */
using UnityEngine;


public class LocalGravity : MonoBehaviour{

    public float gravityForce;

    private Rigidbody[] rigidbodies;

    void Awake(){
        rigidbodies = FindObjectsOfType<Rigidbody>();
    }

    void Update(){
        // Update the list of rigidbodies every 10 frames
        if (Time.frameCount % 10 == 0){
            rigidbodies = FindObjectsOfType<Rigidbody>();
        }
    }

    void FixedUpdate(){
        foreach (Rigidbody rb in rigidbodies){
            // Skips bodies destroyed since the last rescan.
            if (rb == null) continue;
            // Normalizing keeps the force the same at any distance; a body exactly at this
            // position gets zero force.
            rb.AddForce((transform.position - rb.position).normalized * gravityForce);
        }
    }
}
