/*
 * Stand-in for the InControl input library: the types the src/InControl fragment names and the
 * active device GUIScreen_Game reads. There are no controllers on this host, so the active device
 * is the null device and its controls are never pressed. A stand-in.
 */
namespace InControl
{
	public class InputControl
	{
		public bool WasPressed { get; private set; }
	}

	public class InputDevice
	{
		public static readonly InputDevice Null = new InputDevice();

		public InputControl Action3 { get; private set; }

		public InputDevice()
		{
			Action3 = new InputControl();
		}
	}

	public class BindingSource
	{
	}

	public class BindingListenOptions
	{
	}

	public static class InputManager
	{
		public static InputDevice ActiveDevice { get { return InputDevice.Null; } }
	}
}
