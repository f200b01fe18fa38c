// Stand-in for the joystick asset's player controller: the game only turns it on and off.
using UnityEngine;

public class SingleJoystickPlayerController : MonoBehaviour { }
