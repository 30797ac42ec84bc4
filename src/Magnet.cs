/*
 * Runs the magnet weapon, whose ring is the Pusher object travelling along a line. Pressing the
 * left button resets the ring and starts a zero-length line at MagnetCenter. Each LateUpdate while
 * the button is held, the line's far end moves toward the point the camera aims at, and Pusher
 * follows that end as a non-kinematic body. Releasing the button, or the button no longer reading
 * as held, returns Pusher to the line's start and hides the line. Pressing Q toggles
 * magneticField, swaps the wing materials and spins the model. Pusher reads magneticField through
 * getMagneticField.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Serialization;

public class Magnet : MonoBehaviour
{
    /// <summary>
    /// The raycast range, and also the distance of the fallback target when nothing is hit.
    /// </summary>
    private float maxMagnetDistance = 50f;
    /// <summary>
    /// Units per second that the line's far end advances toward the target.
    /// </summary>
    private float MagnetSpeed = 100f;
    public Camera CameraModel;
    public GameObject MagnetModel;
    public GameObject MagnetCenter;
    public GameObject Pusher;
    public LineRenderer LineRenderer;
    public LayerMask ImpactLayers;
    
    private PlayerWeapons pw;
    private Vector3 targetPosition;
    private bool isDrawingLine;
    
    
    public GameObject RedWing;
    public GameObject BlueWing;
    public Material RedMat;
    public Material BlueMat;
    
    private float rotationSpeed = 700f;
    private float rotationDuration = 0.5f;
    /// <summary>
    /// Null until the first flip, which stores the model's local rotation here; it is never cleared
    /// afterwards.
    /// </summary>
    private Quaternion? restRotation;

    private bool magneticField = false;

    void Awake()
    {
        pw = GetComponent<PlayerWeapons>();
    }

    void Update()
    {
        if (pw.getCurrentWeapon() == "Magnet")
        {
            if (Input.GetKeyDown(KeyCode.Q))
            {
                StartCoroutine(flip());
            }
                
            if (Input.GetMouseButtonDown(0))
            {
                StopRing(); // Resets the rings position back to the center of the magnet
                ShootRing();
            }
            else if (Input.GetMouseButtonUp(0))
            {
                StopRing();
            }
        }
    }

    private void ShootRing()
    {
        // Both points start at MagnetCenter, so the line grows from zero length in LateUpdate.
        isDrawingLine = true;
        LineRenderer.enabled = true;
        LineRenderer.SetPosition(0, MagnetCenter.transform.position);
        LineRenderer.SetPosition(1, MagnetCenter.transform.position);
    }

    /// <summary>
    /// Runs after Update, so a ring started by ShootRing this frame begins moving in the same
    /// frame.
    /// </summary>
    private void LateUpdate()
    {
        if (isDrawingLine)
        {
            if (Input.GetMouseButton(0))
            {
                UpdateTargetPosition();
                LineRenderer.SetPosition(0, MagnetCenter.transform.position);

                float distanceToTarget = Vector3.Distance(MagnetCenter.transform.position, targetPosition);
                // At 60 frames per second, deltaTime is about 0.0167, so the end advances about
                // 1.67 units per frame.
                float moveDistance = MagnetSpeed * Time.deltaTime;

                // Snaps straight onto the target when it is within one frame's step, rather than
                // stepping past it.
                if (moveDistance >= distanceToTarget)
                {
                    LineRenderer.SetPosition(1, targetPosition);
                }
                else
                {
                    // Steps from the end's previous position rather than from the center, so the
                    // ring keeps its progress from frame to frame and turns gradually when the aim
                    // changes.
                    Vector3 newPosition = Vector3.MoveTowards(LineRenderer.GetPosition(1), targetPosition, moveDistance);
                    LineRenderer.SetPosition(1, newPosition);
                }
                // Pusher is kept kinematic while idle and only becomes a physics body while the
                // ring is out.
                Pusher.GetComponent<Rigidbody>().isKinematic = false;
                Pusher.transform.position = LineRenderer.GetPosition(1);
            }
            else
            {
                StopRing();
            }
        }
    }

    private void UpdateTargetPosition()
    {
        RaycastHit hit;
        if (Physics.Raycast(CameraModel.transform.position, CameraModel.transform.forward, out hit, maxMagnetDistance, ImpactLayers))
        {
            targetPosition = hit.point;
        }
        else
        {
            // Without a hit, the target is the point maxMagnetDistance units along the camera's
            // facing direction.
            targetPosition = CameraModel.transform.position + CameraModel.transform.forward * maxMagnetDistance;
        }
    }
    
    private void StopRing()
    {
        isDrawingLine = false;
        LineRenderer.enabled = false;
        
        Pusher.GetComponent<Rigidbody>().isKinematic = true;
        // Position 0 holds MagnetCenter as of the last frame that set it, so the ring returns to
        // the magnet.
        Pusher.transform.position = LineRenderer.GetPosition(0);
    }

    private IEnumerator flip()
    {
        // Taken once, at rest, so a flip pressed mid-spin still restores the unturned model.
        Quaternion initialRotation = restRotation ??= MagnetModel.transform.localRotation;
        float elapsedTime = 0f;

        // Each call toggles the field, so two quick presses run two overlapping spins and leave
        // the field unchanged.
        if (magneticField == false)
        {
            magneticField = true;
            RedWing.GetComponent<Renderer>().material = BlueMat;
            BlueWing.GetComponent<Renderer>().material = RedMat;

        }
        else
        {
            RedWing.GetComponent<Renderer>().material = RedMat;
            BlueWing.GetComponent<Renderer>().material = BlueMat;
            magneticField = false;
        }
        
        // Spins about 700 * 0.5 = 350 degrees, then snaps back to the rest rotation.
        while (elapsedTime < rotationDuration)
        {
            float step = rotationSpeed * Time.deltaTime;
            MagnetModel.transform.Rotate(Vector3.up, step);

            elapsedTime += Time.deltaTime;

            yield return null;
        }

        MagnetModel.transform.localRotation = initialRotation;
        StopCoroutine(flip());
    }

    public bool getMagneticField()
    {
        return magneticField;
    }
}
