/*
 * Tints this object's material by how close the nearest active monster is to the player, blending
 * from the closest colour to the farthest colour across the configured distance range.
 */
using UnityEngine;

public class MonsterProximityEffects : MonoBehaviour {

	[ SerializeField ] private Transform m_player;
	[ SerializeField ] private Transform[] m_monsters;

	[ SerializeField ] private float m_closestDistance;
	[ SerializeField ] private float m_farthestDistance;
	[ SerializeField ] private Color m_closestColour;
	[ SerializeField ] private Color m_farthestColour;

	void Update () {
		float closestDistance = float.PositiveInfinity;
		foreach (var monster in m_monsters) {
			if (monster.gameObject.active) {
				float distanceToPlayerFromMonster = (m_player.position - monster.position).magnitude;
				if (distanceToPlayerFromMonster < closestDistance) {
					closestDistance = distanceToPlayerFromMonster;	}
			}
		}
		
		// InverseLerp clamps, so distances at or under the closest distance give the closest
		// colour and having no active monster (infinity) gives the farthest; with 5 and 25, a
		// distance of 15 gives 0.5.
		float p = Mathf.InverseLerp(m_closestDistance, m_farthestDistance, closestDistance);
		renderer.material.SetColor("_Color", Color.Lerp(m_closestColour, m_farthestColour, p));	
		renderer.material.SetColor("_TintColor", Color.Lerp(m_closestColour, m_farthestColour, p));	
	}
}
