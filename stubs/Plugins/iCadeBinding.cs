// Stand-in for the iCade plugin: the iCade is a keyboard, so its state is read from the engine's Input keys.
using UnityEngine;

public struct iCadeState
{
	public bool JoystickUp, JoystickRight, JoystickDown, JoystickLeft;
	public bool ButtonA, ButtonB, ButtonC, ButtonD, ButtonE, ButtonF, ButtonG, ButtonH;
}

public static class iCadeBinding
{
	public static iCadeState state;
	static bool active;

	public static void setActive(bool on)
	{
		active = on;
		if (!on) state = new iCadeState();
	}

	// Stick W/D/X/A; buttons A-H on Y H U J I K O L (the iCade's key-down letters).
	public static void updateState()
	{
		if (!active) return;
		state.JoystickUp = Input.GetKey(KeyCode.W);
		state.JoystickRight = Input.GetKey(KeyCode.D);
		state.JoystickDown = Input.GetKey(KeyCode.X);
		state.JoystickLeft = Input.GetKey(KeyCode.A);
		state.ButtonA = Input.GetKey(KeyCode.Y);
		state.ButtonB = Input.GetKey(KeyCode.H);
		state.ButtonC = Input.GetKey(KeyCode.U);
		state.ButtonD = Input.GetKey(KeyCode.J);
		state.ButtonE = Input.GetKey(KeyCode.I);
		state.ButtonF = Input.GetKey(KeyCode.K);
		state.ButtonG = Input.GetKey(KeyCode.O);
		state.ButtonH = Input.GetKey(KeyCode.L);
	}
}
