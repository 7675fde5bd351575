/// <summary>
/// Effect kinds for Sound.PlaySound; Hit plays as an effectHit clip.
/// </summary>
public enum SoundType {
	Hit,
	Shoot,
	Laser,
	Explode,
	Missile,
	Beep,
	Sexy,
	No,
	End,
	Charge
}
