/*
 * Fires a single bullet toward the camera's aim point when the shotgun is selected. The cooldown
 * is the reload coroutine: the model spins about its local X axis for 0.5 seconds and is then
 * restored, and only then is firing allowed again. Each frame the bullets list is cleaned of
 * destroyed bullets. Bullets that stray maxBulletDistance from the tip, or come within 5 units of
 * a limitLayer collider, are destroyed.
 */
using System.Collections.Generic;
using System.Timers;
using UnityEngine;
using Timer = System.Timers.Timer;
using System.Collections;


public class Shotgun : MonoBehaviour
{
    public float maxBulletDistance = 300f;
    public float BulletSpeed = 65f;
    public Camera CameraModel;
    public GameObject ShotgunModel;
    public GameObject bulletPrefab;
    public GameObject ShotgunTip;
    public LayerMask ImpactLayers;
    
    /// <summary>
    /// Cleared on each shot and set again only at the end of reload.
    /// </summary>
    private bool canShoot = true;
    private PlayerWeapons pw;
    private List<GameObject> bullets = new List<GameObject>();
    public LayerMask limitLayer; 
    private Collider[] hitColliders; 
    
    
    /// <summary>
    /// About 700 * 0.5 = 350 degrees of spin per reload, depending on frame timing.
    /// </summary>
    private float rotationSpeed = 700f;
    private float rotationDuration = 0.5f;

    void Awake()
    {
        pw = GetComponent<PlayerWeapons>();
    }

    void Update()
    {
        if (pw.getCurrentWeapon() == "Shotgun" && Input.GetMouseButtonDown(0) && canShoot)
        {
            ShootShotgun();
            canShoot = false;
            // The coroutine runs on this component, so the cooldown ends only after its loop
            // finishes.
            StartCoroutine(reload());
        }
        ProjectileShotgun();
    }


    void ShootShotgun()
    {
        RaycastHit hit;

        // The ray decides the aim point only; the bullet is launched from ShotgunTip, so its
        // direction runs from the tip to that point.
        if (Physics.Raycast(CameraModel.transform.position, CameraModel.transform.forward, out hit, maxBulletDistance, ImpactLayers))
        {
            var bullet = Instantiate(bulletPrefab);
            bullet.transform.SetPositionAndRotation(ShotgunTip.transform.position, ShotgunTip.transform.rotation);
            bullets.Add(bullet);
            
            Rigidbody rb = bullet.GetComponent<Rigidbody>();
            rb.useGravity = false;
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            
            Vector3 direction = hit.point - ShotgunTip.transform.position;
            // VelocityChange ignores mass; at 65 units per second a bullet reaches 300 units in
            // about 4.6 seconds, before the 10 second destroy.
            rb.AddForce(direction.normalized * BulletSpeed, ForceMode.VelocityChange);
            Destroy(bullet, 10);

        }
        else
        {
            // With no hit, the aim point is maxBulletDistance units along the camera's facing
            // direction.
            hit.point = CameraModel.transform.position + CameraModel.transform.forward * maxBulletDistance;
            
            var bullet = Instantiate(bulletPrefab);
            bullet.transform.SetPositionAndRotation(ShotgunTip.transform.position, ShotgunTip.transform.rotation);
            bullets.Add(bullet);
            
            Rigidbody rb = bullet.GetComponent<Rigidbody>();
            rb.useGravity = false;
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            
            Vector3 direction = hit.point - ShotgunTip.transform.position;
            rb.AddForce(direction.normalized * BulletSpeed, ForceMode.VelocityChange);
            Destroy(bullet, 10);
        }
    }
    /// <summary>
    /// Null entries are destroyed bullets; removing one and decrementing i keeps the loop from
    /// skipping the element that shifts down.
    /// </summary>
    private void ProjectileShotgun()
    {
        for (int i = 0; i < bullets.Count; i++)
        {
            GameObject bullet = bullets[i];
        
            if (bullet == null)
            {
                bullets.RemoveAt(i);
                i--; 
            }
            else
            {
                if (Vector3.Distance(bullet.transform.position, ShotgunTip.transform.position) >= maxBulletDistance)
                {
                    Destroy(bullet);
                    bullets.RemoveAt(i);
                    i--;
                }

                hitColliders = Physics.OverlapSphere(bullet.transform.position, 5f, limitLayer);
                if (hitColliders.Length > 0)
                {
                    // Left in the list here; a later pass removes it once it reads as null.
                    Destroy(bullet);
                }
            }
        }
    }
    private IEnumerator reload()
    {
        // Captured before spinning so the exact starting pose is restored, whatever rotation the
        // per-frame steps add up to.
        Quaternion initialRotation = ShotgunModel.transform.localRotation;

        float elapsedTime = 0f;

        while (elapsedTime < rotationDuration)
        {
            float step = rotationSpeed * Time.deltaTime;
            ShotgunModel.transform.Rotate(Vector3.right, step);

            elapsedTime += Time.deltaTime;

            yield return null;
        }

        ShotgunModel.transform.localRotation = initialRotation;
        StopCoroutine(reload());
        canShoot = true;
    }
}
