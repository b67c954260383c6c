/*
 * Keeps the listed monster objects hidden from wake until a static endgame call teleports the sky
 * watcher and then shows them all.
 */
using UnityEngine;

public class EndGameRush : MonoBehaviour {

	[SerializeField] GameObject[] m_monsters;
	
	static EndGameRush s_instance;

	public static void EndGameGoNow() { s_instance._EndGameGoNow(); }

	bool MonstersAlive {
		// Sets each monster and each of its direct children separately; deeper descendants are
		// left as they are.
		set {
			foreach (GameObject monster in m_monsters) {
				monster.active = value;
				foreach (Transform child in monster.transform) {
					child.gameObject.active = value;
				}
			}
		}
	}

	void _EndGameGoNow() {
		SkyMonster.Teleport();
		MonstersAlive = true;
	}

	void Awake()
	{
		s_instance = this;
		MonstersAlive = false;
	}
}
