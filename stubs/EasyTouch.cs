// Stand-in for EasyTouch, the touch buttons and swipes of a device: a plain stand-in, not the
// package's code. The game subscribes to its events; the host raises them (Down on the first frame of
// a touch, Press on each frame held, Up after it; SwipeEnd for a swipe).

public class Gesture { }

public static class EasyButton
{
	public delegate void ButtonHandler(string buttonName, int direction);

	public static event ButtonHandler On_ButtonDown;
	public static event ButtonHandler On_ButtonPress;
	public static event ButtonHandler On_ButtonUp;

	public static void Down(string buttonName, int direction) => On_ButtonDown?.Invoke(buttonName, direction);
	public static void Press(string buttonName, int direction) => On_ButtonPress?.Invoke(buttonName, direction);
	public static void Up(string buttonName, int direction) => On_ButtonUp?.Invoke(buttonName, direction);
}

public static class EasyTouch
{
	public delegate void SwipeEndHandler(Gesture gesture);

	public static event SwipeEndHandler On_SwipeEnd;

	public static void SwipeEnd() => On_SwipeEnd?.Invoke(new Gesture());
}
