/// <summary>
/// Explosion kinds Map.Explosion takes, from ship blasts to a deathstar.
/// </summary>
public enum ExplosionType
{
	GoodShip,
	EvilShip,
	Acid,
	LaserBig,
	Missle,
	PhotonTorpedo,
	DeathStar
}
