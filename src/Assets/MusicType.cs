/// <summary>
/// Three music choices: none, the menu's music, or a stage's.
/// </summary>
public enum MusicType {
	None,
	Menu,
	Stage
}
