/*
 * Value type bundling an action's kind with a world position and a direction.
 */
using UnityEngine;

public struct Action {
	public ActionType type;
	public Vector3 position;
	public Vector3 direction;
	public Action (ActionType type, Vector3 position, Vector3 direction) {
		this.type = type;
		this.position = position;
		this.direction = direction;
	}
}
