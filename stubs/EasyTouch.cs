// Stand-in for EasyTouch: what a joystick hands on with its On_JoystickMove* messages.
using UnityEngine;

public class MovingJoystick
{
	public Vector2 joystickAxis;
	public Vector2 joystickValue;
}
