/// <summary>
/// Ship kinds, four Allied then seven Axis, fighter to deathstar.
/// </summary>
public enum ShipType
{
	AlliedFighter,
	AlliedGunShip,
	AlliedMissileCarrier,
	AlliedBattleShip,
	AxisFighter,
	AxisGunShip,
	AxisBomber,
	AxisBigBomber,
	AxisBattleShip,
	AxisBattleFortress,
	AxisDeathstar
}
