/*
 * Destroys its own object as soon as any collider on limitLayer lies within 5 units of it, checked
 * every frame.
 */
using UnityEngine;

public class FireballColLimit : MonoBehaviour
{
    public LayerMask limitLayer; 
    private Collider[] hitColliders;
    
    void Update()
    {
        radiusCheck();
    }
    
    private void radiusCheck()
    {
        hitColliders = Physics.OverlapSphere(transform.position, 5f, limitLayer);
        if (hitColliders.Length > 0)
        {
            Destroy(gameObject);
        }
        
    }
}
