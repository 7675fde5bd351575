/// <summary>
/// The states a character's action takes, from idle to three deaths.
/// </summary>
public enum ActionType {
	Idle,
	Walk,
	Jump,
	Fall,
	Slide,
	Float,
	Attack,
	Die,
	DieLaser,
	DieFire
}
