/*
 * Checks the weapon scripts against the example scene by stepping the engine with chosen keys held
 * and inspecting the copies they create, their velocities, rotations and the magnet's beam. Each
 * test gets a fresh scene from the field initialiser, which also clears the engine's static world,
 * so tests must run one at a time. A destroyed copy is checked by comparing it with null.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The stand-in's world is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds the example's scene, runs frames with keys held and checks what the scripts did.
/// </summary>
public class WeaponTests
{
    private readonly GameObject player = Host.BuildScene();

    /// <summary>
    /// Every step reuses the same keys, so a key counts as pressed only in the first of them; to
    /// press again, a step without it must come between, as the RPG and shotgun tests do.
    /// </summary>
    private static void Frames(int count, params KeyCode[] held)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Step(0.02f, held);
        }
    }

    /// <summary>
    /// Only active objects are searched, so prefabs and destroyed copies are never found.
    /// </summary>
    private static GameObject[] Named(string name) =>
        Object.FindObjectsOfType<GameObject>().Where(g => g.name == name).ToArray();

    private static void AssertNear(Vector3 expected, Vector3 actual) =>
        Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"expected {expected}, was {actual}");

    private static Vector3 Velocity(GameObject body) => body.GetComponent<Rigidbody>().velocity;

    [Fact]
    public void NumberKeysSelectTheWeaponAndAClickFiresOnlyThatOne()
    {
        var weapons = player.GetComponent<PlayerWeapons>();
        Assert.Equal("Fireball", weapons.getCurrentWeapon());
        string[] names = { "Fireball", "Magnet", "RPG", "Shotgun" };
        for (int i = 0; i < names.Length; i++)
        {
            // Each number key is absent in the frame before, so every one of these frames is a new
            // press.
            Frames(1, KeyCode.Alpha1 + i);
            Assert.Equal(names[i], weapons.getCurrentWeapon());
        }
        Frames(1, KeyCode.Mouse0);
        Assert.Single(Named("Bullet(Clone)"));
        Assert.Empty(Named("Rocket(Clone)"));
        Assert.Empty(Named("FireBall(Clone)"));
        Assert.False(player.GetComponent<Magnet>().LineRenderer.enabled);
    }

    [Fact]
    public void FireballFliesFromTheHandAlongTheCameraAndIsGoneAfterTenSeconds()
    {
        var fireball = player.GetComponent<Fireball>();
        // With the boundary off, nothing but the lifetime can remove the fireball.
        Named("Boundary")[0].SetActive(false);
        Frames(1, KeyCode.Mouse0);
        var copy = Assert.Single(Named("FireBall(Clone)"));
        AssertNear(fireball.PlayerHand.transform.position, copy.transform.position);
        AssertNear(fireball.CameraModel.transform.forward * fireball.FireballSpeed, Velocity(copy));
        // After 498 frames 9.96 s have passed and the copy must remain; three more bring the total
        // to about 10.02 s.
        Frames(497);
        Assert.True(copy != null);
        Frames(3);
        Assert.True(copy == null);
    }

    [Fact]
    public void FireballIsRemovedOnceTheLimitLayerIsWithinFiveUnits()
    {
        var boundary = Named("Boundary")[0].transform.position;
        Frames(1, KeyCode.Mouse0);
        var copy = Named("FireBall(Clone)")[0];
        // Velocity is zeroed so that only the placements below decide the distance.
        copy.GetComponent<Rigidbody>().velocity = Vector3.zero;
        copy.transform.position = boundary - Vector3.forward * 6.1f; // 5 units from the boundary's radius of 1
        Frames(1);
        Assert.True(copy != null);
        // 5.9 units from the centre is 4.9 from the surface, just inside five.
        copy.transform.position = boundary - Vector3.forward * 5.9f;
        Frames(1);
        Assert.True(copy == null);
    }

    [Fact]
    public void MagnetBeamGrowsTowardTheAimCarriesThePusherAndFlips()
    {
        var magnet = player.GetComponent<Magnet>();
        var beam = magnet.LineRenderer;
        var centre = magnet.MagnetCenter.transform.position;
        var aim = new Vector3(0, 1.6f, 38); // the target's near side
        Frames(1, KeyCode.Alpha2);
        Frames(1, KeyCode.Mouse0);
        Assert.True(beam.enabled);
        AssertNear(centre, beam.GetPosition(0));
        // After one frame of holding, the beam end is 2 units from the centre toward the aim;
        // after five more it is 12.
        AssertNear(centre + (aim - centre).normalized * 2, beam.GetPosition(1));
        Frames(5, KeyCode.Mouse0);
        AssertNear(centre + (aim - centre).normalized * 12, beam.GetPosition(1));
        AssertNear(beam.GetPosition(1), magnet.Pusher.transform.position);
        // Releasing the button hides the beam and brings the pusher back to the centre.
        Frames(1);
        Assert.False(beam.enabled);
        AssertNear(centre, magnet.Pusher.transform.position);

        var rotation = magnet.MagnetModel.transform.localRotation;
        var redWing = magnet.RedWing.GetComponent<Renderer>();
        Frames(1, KeyCode.Q);
        Assert.True(magnet.getMagneticField());
        Assert.Same(magnet.BlueMat, redWing.material);
        Assert.Same(magnet.RedMat, magnet.BlueWing.GetComponent<Renderer>().material);
        Assert.NotEqual(rotation, magnet.MagnetModel.transform.localRotation);
        // 30 frames (0.6 s) must be enough for the flip's spin to end at the starting rotation.
        Frames(30);
        Assert.Equal(rotation, magnet.MagnetModel.transform.localRotation);
        Frames(1, KeyCode.Q);
        Assert.False(magnet.getMagneticField());
        Assert.Same(magnet.RedMat, redWing.material);
        // Five frames into the next spin, Q is pressed again; the field flips back to true and the
        // model must still end at the starting rotation.
        Frames(5);
        Frames(1, KeyCode.Q); // again mid-spin
        Frames(30);
        Assert.True(magnet.getMagneticField());
        Assert.Equal(rotation, magnet.MagnetModel.transform.localRotation);
    }

    [Fact]
    public void MagnetBeamEndJumpsToATargetWithinOneFramesTravel()
    {
        var magnet = player.GetComponent<Magnet>();
        Frames(1, KeyCode.Alpha2);
        Frames(10, KeyCode.Mouse0);
        // With radius 2 the moved target's near side is at z 1, already behind the grown beam end,
        // and the end is expected there.
        Named("Target")[0].transform.position = new Vector3(0, 1.6f, 3);
        Frames(1, KeyCode.Mouse0);
        AssertNear(new Vector3(0, 1.6f, 1), magnet.LineRenderer.GetPosition(1));
    }

    [Fact]
    public void PusherDrivesNearBodiesAlongTheCameraAndBackAfterAFlip()
    {
        var pusher = player.GetComponent<Magnet>().Pusher;
        var forward = Camera.main.transform.forward;
        var crate = Named("Crate1")[0];
        // The crate is 4 units ahead; Bare has a collider on the push layer but no Rigidbody, and
        // Crate2 stays at z 20, out of reach.
        crate.transform.position = pusher.transform.position + forward * 4;
        var bare = new GameObject("Bare") { layer = Host.PushLayer };
        bare.AddComponent<SphereCollider>();
        bare.transform.position = pusher.transform.position + Vector3.right * 3;
        var farCrate = Named("Crate2")[0];
        Frames(1);
        AssertNear(forward * 18, Velocity(crate));
        AssertNear(Vector3.zero, Velocity(farCrate));
        Frames(1, KeyCode.Alpha2);
        // Selecting the magnet first, Q is held two frames but counts as one press, so the field
        // flips once and the crate's push reverses.
        Frames(2, KeyCode.Q);
        AssertNear(forward * -18, Velocity(crate));
    }

    [Fact]
    public void RpgFiresTowardTheHitPointReloadsAndLosesRocketsAtTheBoundary()
    {
        var rpg = player.GetComponent<RPG>();
        var tip = rpg.rpgTip.transform.position;
        Frames(1, KeyCode.Alpha3);
        Frames(1, KeyCode.Mouse0);
        var rocket = Assert.Single(Named("Rocket(Clone)"));
        AssertNear(tip, rocket.transform.position);
        AssertNear((new Vector3(0, 1.6f, 38) - tip).normalized * rpg.rocketSpeed, Velocity(rocket));
        // The tip stays hidden while reloading.
        Assert.False(rpg.rpgTip.activeSelf);
        // The empty frame makes the next click a new press; it falls inside the reload and fires
        // nothing.
        Frames(1);
        Frames(1, KeyCode.Mouse0);
        Assert.Single(Named("Rocket(Clone)"));
        // 25 more frames (0.5 s) must finish the reload.
        Frames(25);
        Assert.True(rpg.rpgTip.activeSelf);
        Frames(1, KeyCode.Mouse0);
        Assert.Equal(2, Named("Rocket(Clone)").Length);
        Frames(40);
        Assert.True(rocket != null);
        Frames(10); // about 74 units out, within 5 of the boundary
        Assert.True(rocket == null);
    }

    [Fact]
    public void ShotgunFiresTowardTheHitPointAndWaitsForTheReloadSpin()
    {
        var shotgun = player.GetComponent<Shotgun>();
        var model = shotgun.ShotgunModel.transform;
        var rotation = model.localRotation;
        var tip = shotgun.ShotgunTip.transform.position;
        Frames(1, KeyCode.Alpha4);
        Frames(1, KeyCode.Mouse0);
        var bullet = Assert.Single(Named("Bullet(Clone)"));
        AssertNear(tip, bullet.transform.position);
        AssertNear((new Vector3(0, 1.6f, 38) - tip).normalized * shotgun.BulletSpeed, Velocity(bullet));
        // The model spins at once after firing; 25 frames later it must be back at its starting
        // rotation.
        Assert.NotEqual(rotation, model.localRotation);
        Frames(1);
        Frames(1, KeyCode.Mouse0);
        Assert.Single(Named("Bullet(Clone)"));
        Frames(25);
        Assert.Equal(rotation, model.localRotation);
        Frames(1, KeyCode.Mouse0);
        Assert.Equal(2, Named("Bullet(Clone)").Length);
    }

    [Fact]
    public void WithNothingAheadRpgAndShotgunAimAtTheirMaximumDistance()
    {
        var rpg = player.GetComponent<RPG>();
        var shotgun = player.GetComponent<Shotgun>();
        var camera = rpg.CameraModel.transform;
        Named("Target")[0].SetActive(false);
        // A short range so that the bullet is removed within a few frames.
        shotgun.maxBulletDistance = 10;
        Frames(1, KeyCode.Alpha3);
        Frames(1, KeyCode.Mouse0);
        Frames(1, KeyCode.Alpha4);
        Frames(1, KeyCode.Mouse0);
        // With nothing ahead, each weapon aims at the point its maximum distance along the
        // camera's forward.
        var rocketAim = camera.position + camera.forward * rpg.maxRocketDistance;
        var rocket = Named("Rocket(Clone)")[0];
        AssertNear((rocketAim - rpg.rpgTip.transform.position).normalized * rpg.rocketSpeed, Velocity(rocket));
        var bulletAim = camera.position + camera.forward * 10;
        var bullet = Named("Bullet(Clone)")[0];
        AssertNear((bulletAim - shotgun.ShotgunTip.transform.position).normalized * shotgun.BulletSpeed, Velocity(bullet));
        Frames(6);
        Assert.True(bullet != null);
        Frames(3); // past 10 units
        Assert.True(bullet == null);
    }

    [Fact]
    public void SpringSettlesOnItsTargetFromEitherSideAndResetsToZero()
    {
        var spring = new Spring();
        spring.SetTarget(1);
        spring.SetStrength(100);
        spring.SetDamper(20);
        spring.Update(0.02f);
        // One step from 0 toward target 1 must move the value, but by less than half.
        Assert.InRange(spring.Value, 0.001f, 0.5f);
        for (int i = 0; i < 500; i++)
        {
            spring.Update(0.02f);
        }
        // Compared to three decimal places.
        Assert.Equal(1f, spring.Value, 3);
        spring.Reset();
        Assert.Equal(0f, spring.Value);
        // Starting above the target checks settling from the other side.
        spring.SetValue(3);
        for (int i = 0; i < 500; i++)
        {
            spring.Update(0.02f);
        }
        Assert.Equal(1f, spring.Value, 3);
    }
}
