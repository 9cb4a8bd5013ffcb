/*
 * Copies controller buttons and axes into MainLoop_Script's input fields whenever
 * updateJoypadInput is called. Each frame it also polls the iCade binding and flags when a stick
 * direction or button reports pressed.
 */
using UnityEngine;  

public class myJoypad : MonoBehaviour
{
	private bool updatedJoy;

	public static bool iCade;
	public static bool iCadeDetected;

	public static myJoypad m = null;

	void Awake()
	{
		m = this;
		
		Debug.Log( "=o=o=o=o=o=o=o=   AWAKE myJoypad !!!! o=o=o=o=o=o=o= " );
		
	}

	void Start()
	{
		iCadeBinding.setActive( true );
	}

	public void updateJoypadInput()
	{
		// Gas is all-or-nothing, taken from the Pause button.
		MainLoop_Script.m.input_gas = Input.GetButton ("Pause") ? 1f : 0f;
		MainLoop_Script.input_steer = Input.GetAxisRaw ("Horizontal");
		MainLoop_Script.m.input_eBrake = Input.GetButton ("Fire2") | Input.GetButton ("Fire3");
		MainLoop_Script.input_pause = false;

		bool left = Input.GetButton ("L1") | Input.GetButton ("L2");
		bool right = Input.GetButton ("R1") | Input.GetButton ("R2");
		// Shoulder buttons override the stick, and right wins when both sides are held.
		if( left ){
			MainLoop_Script.input_steer = -1;
		}
		if( right ){
			MainLoop_Script.input_steer = 1;
		}

		updatedJoy = true;
	}

	void Update()
	{		
		
		iCadeBinding.updateState();
		
		if (iCadeBinding.state.JoystickLeft || iCadeBinding.state.JoystickRight || iCadeBinding.state.ButtonA || iCadeBinding.state.ButtonB) {
			// Once set, iCadeDetected is not cleared here.
			iCadeDetected = true;
		}
	}
}
