// Stand-in for EasyTouch, the touch buttons and swipes of a device: a plain stand-in, not the
// package's code. The game subscribes to its events; the host raises them (Down on the first frame of
// a touch, Press on each frame held, Up after it; SwipeEnd for a swipe).

public class Gesture { }

public static class EasyButton
{
	public delegate void ButtonHandler(string buttonName, int iF);

	public static event ButtonHandler On_ButtonDown;
	public static event ButtonHandler On_ButtonPress;
	public static event ButtonHandler On_ButtonUp;

	public static void Down(string buttonName, int iF) => On_ButtonDown?.Invoke(buttonName, iF);
	public static void Press(string buttonName, int iF) => On_ButtonPress?.Invoke(buttonName, iF);
	public static void Up(string buttonName, int iF) => On_ButtonUp?.Invoke(buttonName, iF);
}

public static class EasyTouch
{
	public delegate void SwipeEndHandler(Gesture gesture);

	public static event SwipeEndHandler On_SwipeEnd;

	public static void SwipeEnd() => On_SwipeEnd?.Invoke(new Gesture());
}
