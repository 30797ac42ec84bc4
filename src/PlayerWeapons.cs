using UnityEngine;

/// <summary>
/// Says which weapon is in hand: the first at start, switched with the number keys 1 to 4.
/// </summary>
public class PlayerWeapons : MonoBehaviour
{
    private string[] weapons = { "Fireball", "Magnet", "RPG", "Shotgun" };
    private string currentWeapon = "Fireball";

    void Update()
    {
        for (int i = 0; i < weapons.Length; i++)
        {
            if (Input.GetKeyDown(KeyCode.Alpha1 + i))
            {
                currentWeapon = weapons[i];
            }
        }
    }

    public string getCurrentWeapon()
    {
        return currentWeapon;
    }
}
