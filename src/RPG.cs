/*
 * Fires rockets toward the camera's aim point when the RPG weapon is selected, with a 0.5 second
 * cooldown. Every rocket is tracked in a list. Each frame the list is cleaned of destroyed
 * rockets, rockets too far from the tip are destroyed, and any rocket near a limitLayer collider
 * is destroyed as well.
 */
using System.Collections.Generic;
using System.Timers;
using UnityEngine;
using Timer = System.Timers.Timer;

public class RPG : MonoBehaviour
{
    public float maxRocketDistance = 300f;
    public float rocketSpeed = 50f;
    public Camera CameraModel;
    public GameObject RocketPrefab;
    public GameObject rpgTip;
    public LayerMask ImpactLayers;
    
    /// <summary>
    /// Cleared on each shot and set again only by reload.
    /// </summary>
    private bool canShoot = true;
    private PlayerWeapons pw;
    private List<GameObject> rockets = new List<GameObject>();
    public LayerMask limitLayer; 
    private Collider[] hitColliders;

    void Awake()
    {
        pw = GetComponent<PlayerWeapons>();
    }

    void Update()
    {
        if (pw.getCurrentWeapon() == "RPG" && Input.GetMouseButtonDown(0) && canShoot)
        {
            ShootRPG();
            canShoot = false;
            // The method is found by its name string, so renaming reload would stop the cooldown
            // from ever ending.
            Invoke("reload", 0.5f);
        }
        ProjectileRPG();
    }

    void ShootRPG()
    {
        // The tip stays hidden until reload shows it again.
        rpgTip.SetActive(false);
        RaycastHit hit;
        
        // The ray aims from the camera, but the rocket starts at the tip, so its direction is
        // recomputed from the tip toward the hit point.
        if (Physics.Raycast(CameraModel.transform.position, CameraModel.transform.forward, out hit, maxRocketDistance, ImpactLayers))
        {
            var bullet = Instantiate(RocketPrefab);
            bullet.transform.SetPositionAndRotation(rpgTip.transform.position, rpgTip.transform.rotation);
            rockets.Add(bullet);
            
            Rigidbody rb = bullet.GetComponent<Rigidbody>();
            rb.useGravity = false;
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            
            Vector3 direction = hit.point - rpgTip.transform.position;
            // VelocityChange ignores mass, so the rocket moves at rocketSpeed; at 50 units per
            // second it reaches 300 units in about 6 seconds, before the 10 second destroy.
            rb.AddForce(direction.normalized * rocketSpeed, ForceMode.VelocityChange);
            Destroy(bullet, 10);

        }
        else
        {
            // With no hit, the aim point is maxRocketDistance units along the camera's facing
            // direction.
            hit.point = CameraModel.transform.position + CameraModel.transform.forward * maxRocketDistance;
            
            var bullet = Instantiate(RocketPrefab);
            bullet.transform.SetPositionAndRotation(rpgTip.transform.position, rpgTip.transform.rotation);
            rockets.Add(bullet);
            
            Rigidbody rb = bullet.GetComponent<Rigidbody>();
            rb.useGravity = false;
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            
            Vector3 direction = hit.point - rpgTip.transform.position;
            rb.AddForce(direction.normalized * rocketSpeed, ForceMode.VelocityChange);
            Destroy(bullet, 10);
        }
    }
    /// <summary>
    /// Destroyed rockets compare equal to null and are removed here. Decrementing i after RemoveAt
    /// makes the next pass read the element that shifted into slot i.
    /// </summary>
    private void ProjectileRPG()
    {
        for (int i = 0; i < rockets.Count; i++)
        {
            GameObject bullet = rockets[i];

            if (bullet == null)
            {
                rockets.RemoveAt(i);
                i--; 
            }
            else
            {
                // Measured from the tip's current position, so the distance changes as the player
                // moves.
                if (Vector3.Distance(bullet.transform.position, rpgTip.transform.position) >= maxRocketDistance)
                {
                    Destroy(bullet);
                    rockets.RemoveAt(i);
                    i--;
                }

                hitColliders = Physics.OverlapSphere(bullet.transform.position, 5f, limitLayer);
                if (hitColliders.Length > 0)
                {
                    // The rocket stays in the list and is removed on a later frame once it reads
                    // as null.
                    Destroy(bullet);
                }
            }
        }
    }

    private void reload()
    {
        rpgTip.SetActive(true);
        canShoot = true;
    }
}
