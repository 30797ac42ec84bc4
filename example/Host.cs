/*
 * Builds one player object carrying the weapon selector and the four weapon scripts, wires their
 * references to child objects, inactive prefabs, layer masks and four spheres, then drives the
 * engine from standard input. Main reads one line per frame, turns each known key name into a held
 * key, steps the engine by 0.02 s and prints the selected weapon, the magnet's field, every active
 * body's position and, while the beam is shown, its two end points. BuildScene empties the engine
 * first, so it can be called again; the tests call it once per test.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Plays the host's part that Unity plays in the game: builds the player's scene and runs it one
/// frame of 0.02 s for each line of standard input, which names the keys held in that frame.
/// </summary>
public static class Host
{
    /// <summary>
    /// Layer numbers for the spheres; the scripts receive them as bit masks (1 &lt;&lt; layer), so
    /// each must stay below 32 and the three must differ for a mask to pick out one kind of sphere.
    /// </summary>
    public const int ImpactLayer = 6;
    public const int PushLayer = 7;
    public const int LimitLayer = 8;

    /// <summary>
    /// Empties the world and builds the scene as a Unity scene would hold it; returns the Player.
    /// </summary>
    public static GameObject BuildScene()
    {
        // Must come first: constructors and AddComponent register objects and behaviours in the
        // engine's static lists, so anything left from an earlier build would keep running.
        Engine.Clear();
        var player = Make("Player", Vector3.zero, null);
        player.AddComponent<PlayerWeapons>();
        var fireball = player.AddComponent<Fireball>();
        var magnet = player.AddComponent<Magnet>();
        var rpg = player.AddComponent<RPG>();
        var shotgun = player.AddComponent<Shotgun>();

        var camera = Make("Camera", new Vector3(0, 1.6f, 0), player).AddComponent<Camera>();
        // Every hand-held part is placed at this same world point; the engine's Transform does not
        // move children with their parent, so the parent links carry no offset.
        var hand = new Vector3(0.4f, 1.4f, 0.8f);
        var magnetModel = Make("MagnetModel", hand, camera.gameObject);
        magnet.LineRenderer = magnetModel.AddComponent<LineRenderer>();
        // The beam starts hidden, and Main prints its ends only while it is enabled.
        magnet.LineRenderer.enabled = false;
        magnet.RedMat = new Material("Red");
        magnet.BlueMat = new Material("Blue");
        magnet.RedWing = Make("RedWing", hand, magnetModel);
        magnet.RedWing.AddComponent<Renderer>().material = magnet.RedMat;
        magnet.BlueWing = Make("BlueWing", hand, magnetModel);
        magnet.BlueWing.AddComponent<Renderer>().material = magnet.BlueMat;
        magnet.Pusher = Make("Pusher", hand, magnetModel);
        var pusherBody = magnet.Pusher.AddComponent<Rigidbody>();
        // Kinematic, so Engine.Step never moves the pusher by velocity or gravity; only the script
        // places it.
        pusherBody.isKinematic = true;
        pusherBody.useGravity = false;
        magnet.Pusher.AddComponent<Pusher>().PushLayer = 1 << PushLayer;
        magnet.MagnetModel = magnetModel;
        magnet.MagnetCenter = Make("MagnetCenter", hand, magnetModel);

        fireball.PlayerHand = Make("PlayerHand", hand, camera.gameObject);
        // Prefabs are inactive, so Update, body movement and FindObjectsOfType skip them, while
        // their Instantiate copies start active; the fireball copy does not fall, rockets and
        // bullets do.
        fireball.FireBall = Prefab("FireBall", false);
        fireball.FireBall.AddComponent<FireballColLimit>().limitLayer = 1 << LimitLayer;
        rpg.rpgTip = Make("rpgTip", hand, camera.gameObject);
        rpg.RocketPrefab = Prefab("Rocket", true);
        shotgun.ShotgunModel = Make("ShotgunModel", hand, camera.gameObject);
        shotgun.ShotgunTip = Make("ShotgunTip", hand, camera.gameObject);
        shotgun.bulletPrefab = Prefab("Bullet", true);

        fireball.CameraModel = magnet.CameraModel = rpg.CameraModel = shotgun.CameraModel = camera;
        magnet.ImpactLayers = rpg.ImpactLayers = shotgun.ImpactLayers = 1 << ImpactLayer;
        rpg.limitLayer = shotgun.limitLayer = 1 << LimitLayer;

        // At z 40 with radius 2, a ray straight ahead from the camera height meets the target's
        // near side at z 38, the point the tests expect the RPG and shotgun to aim at.
        Sphere("Target", new Vector3(0, 1.6f, 40), ImpactLayer, 2);
        Sphere("Crate1", new Vector3(0, 1.6f, 12), PushLayer, 0.5f).AddComponent<Rigidbody>().useGravity = false;
        Sphere("Crate2", new Vector3(0, 1.6f, 20), PushLayer, 0.5f).AddComponent<Rigidbody>().useGravity = false;
        // Limit-layer sphere 80 units ahead, where rockets and fireballs are removed.
        Sphere("Boundary", new Vector3(0, 1.6f, 80), LimitLayer, 1);
        return player;
    }

    public static void Main()
    {
        var player = BuildScene();
        var weapons = player.GetComponent<PlayerWeapons>();
        var magnet = player.GetComponent<Magnet>();
        string line;
        // Frames count from 1; the loop ends when standard input closes and ReadLine gives null.
        for (int frame = 1; (line = Console.ReadLine()) != null; frame++)
        {
            var held = new List<KeyCode>();
            foreach (var word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                // TryParse also accepts numbers such as 9 and gives an undefined KeyCode for them;
                // IsDefined rejects those, so only the enum's names count.
                if (Enum.TryParse(word, out KeyCode key) && Enum.IsDefined(key))
                {
                    held.Add(key);
                }
                else
                {
                    // An unknown word is reported and skipped; the frame still runs with the
                    // remaining keys.
                    Console.WriteLine($"no such key: {word}");
                }
            }
            // A key named on two lines in a row is held, not pressed again, since a press needs
            // the key absent in the frame before.
            Engine.Step(0.02f, held.ToArray());
            Console.WriteLine($"frame {frame}: {weapons.getCurrentWeapon()}, magnetic field {magnet.getMagneticField()}");
            // Only active objects are found, so the inactive prefabs are not printed.
            foreach (var body in Object.FindObjectsOfType<Rigidbody>())
            {
                Console.WriteLine($"  {body.gameObject.name} {body.transform.position}");
            }
            if (magnet.LineRenderer.enabled)
            {
                Console.WriteLine($"  beam {magnet.LineRenderer.GetPosition(0)} to {magnet.LineRenderer.GetPosition(1)}");
            }
        }
    }

    private static GameObject Make(string name, Vector3 position, GameObject parent)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.position = position;
        // A null parent leaves the object at the root.
        gameObject.transform.parent = parent?.transform;
        return gameObject;
    }

    /// <summary>
    /// An inactive GameObject with a Rigidbody, for Instantiate to copy.
    /// </summary>
    private static GameObject Prefab(string name, bool gravity)
    {
        var prefab = Make(name, Vector3.zero, null);
        prefab.AddComponent<Rigidbody>().useGravity = gravity;
        prefab.SetActive(false);
        return prefab;
    }

    private static GameObject Sphere(string name, Vector3 position, int layer, float radius)
    {
        var sphere = Make(name, position, null);
        sphere.layer = layer;
        sphere.AddComponent<SphereCollider>().radius = radius;
        return sphere;
    }
}
