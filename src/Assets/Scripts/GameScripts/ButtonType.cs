/// <summary>
/// Button kinds: none, three ship buttons, an advanced one, exit.
/// </summary>
public enum ButtonType
{
	None,
	BasicShip,
	GunShip,
	MissileShip,
	Advanced,
	Exit
}
