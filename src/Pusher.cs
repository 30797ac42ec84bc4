/*
 * Each frame, pushes every rigidbody on PushLayer within 5 units of this object along the main
 * camera's facing direction, then sets the push direction from the Magnet on its third ancestor.
 */
using System.Timers;
using UnityEngine;
using Timer = System.Timers.Timer;

public class Pusher : MonoBehaviour
{
    public float blastRadius = 2f;
    public float blastVelocity = 18f;
    public LayerMask PushLayer; 
    private Collider[] hitColliders;
    private float explosionPower = 150f;

    
    private int fieldMode = 1;
    /// <summary>
    /// radiusCheck runs before fieldMode is refreshed, so each push uses the mode set in the
    /// previous frame.
    /// </summary>
    void Update()
    {
        radiusCheck(transform.position);
        
        // Requires a Magnet component exactly three parents up; false maps to 1, which pushes away
        // along the camera's facing direction, and true maps to -1, which pulls back.
        if (transform.parent.parent.parent.GetComponent<Magnet>().getMagneticField() == false)
        {
            fieldMode = 1;
        }
        else
        {
            fieldMode = -1;
        }
    }

    private void radiusCheck(Vector3 explosionPoint)
    {
      
        hitColliders = Physics.OverlapSphere(transform.position, 5f, PushLayer);

        foreach (Collider collider in hitColliders)
        {
            if (collider.GetComponent<Rigidbody>() != null)
            {
                Rigidbody rigidbody = collider.GetComponent<Rigidbody>();
                
                // Replaces the body's velocity outright, so its earlier motion is discarded before
                // the explosion impulse is added.
                rigidbody.velocity = Camera.main.transform.forward * blastVelocity * fieldMode;

                rigidbody.AddExplosionForce(explosionPower, explosionPoint, blastRadius, 1f, ForceMode.Impulse);
            }
        }
    }
}
