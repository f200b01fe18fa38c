/*
 * Only data: the player's control mode, health, heart meter and invincibility flag.
 */
using UnityEngine;

public class playerMovement : MonoBehaviour
{
    public bool usingJoystick;
    public int health;
    public Transform hpMeter;
    public bool invincible;
}
