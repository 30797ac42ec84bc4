/*
 * Launches a fireball prefab from the player's hand along the camera's facing direction when the
 * left mouse button is pressed while getCurrentWeapon reports "Fireball".
 */
using UnityEngine;

public class Fireball : MonoBehaviour
{
    public int FireballSpeed = 35;
    public Camera CameraModel;
    
    public GameObject PlayerHand;
    private PlayerWeapons pw;
    public GameObject FireBall;

    void Awake()
    {
        pw = GetComponent<PlayerWeapons>();
    }
    void Update()
    {
        if (pw.getCurrentWeapon() == "Fireball" && Input.GetMouseButtonDown(0))
        {
            ShootFireBall();
        }
    }

    public void ShootFireBall()
    {
        var Fb = Instantiate(FireBall, PlayerHand.transform.position, Quaternion.identity);
        // Velocity is set directly, so the launch speed is FireballSpeed regardless of mass; at 35
        // units per second the fireball covers 350 units before the 10 second destroy.
        Fb.GetComponent<Rigidbody>().velocity = CameraModel.transform.forward * FireballSpeed;
        Destroy(Fb, 10);
    }
 
}
