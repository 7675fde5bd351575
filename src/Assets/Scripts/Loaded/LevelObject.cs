/*
 * Plain data holders for a level snapshot. Each LevelObject records a name, a dead flag, a
 * position and a rotation. LevelData groups them into character and prop lists, both created
 * empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelObject
{
	public string name;
	public bool dead;
	public Vector3 position;
	public Vector3 rotation;

	public LevelObject(string name, bool dead, Vector3 position, Vector3 rotation)
	{
		this.name = name;
		this.dead = dead;
		this.position = position;
		this.rotation = rotation;
	}
}

public class LevelData
{
	public List<LevelObject> characters;
	public List<LevelObject> props;

	public LevelData()
	{
		this.characters = new List<LevelObject>();
		this.props = new List<LevelObject>();
	}
}
