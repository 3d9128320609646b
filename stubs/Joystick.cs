// Stand-in for the Joystick script of Unity's standard assets (mobile touch joystick): an empty
// component, since the game only declares a field of this type.
public class Joystick : UnityEngine.MonoBehaviour {
}
