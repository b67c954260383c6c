/*
 * Drives a ground monster that pushes forward for up to a second, then turns toward a small random
 * offset if it can't see the player, forever. Sight needs a ray that reaches the player collider
 * within a range that is shorter while the player ducks, plus an angle inside a view cone that
 * widens up close. The sky watcher seeing the player also counts as sight. Seeing the player makes
 * it faster, steers it toward the player and unmutes the doom sound, and within 2 units it loads
 * the END level.
 */
using UnityEngine;
using System.Collections;


public class Monster : MonoBehaviour {

	[ SerializeField ] private Transform m_raycastTo;
	[ SerializeField ] private Collider m_playerCollider;
	[ SerializeField ] private float m_viewAngle;
	[ SerializeField ] private float m_slowRate;
	[ SerializeField ] private float m_fastRate;
	[ SerializeField ] private AudioSource m_doomSound;
	[ SerializeField ] private float m_turningRate;
	[ SerializeField ] private float m_seeingDistance;
	[ SerializeField ] private float m_seeingDistanceDucking;

	private CharacterController m_cc;

	private bool CanSeePlayer {
		get {
			if (SkyMonster.LitUp)
				return true;
			
			float viewAngle = m_viewAngle;
			Vector3 toPlayer = m_raycastTo.position - transform.position;
			// A standing player within 10 units triples the cone, so 30 becomes 90.
			if (toPlayer.magnitude < 10 && !Player.Ducking) {
				viewAngle *= 3;
			}

			RaycastHit hit;
			Physics.Raycast(transform.position, m_raycastTo.position - transform.position, out hit, Player.Ducking ? m_seeingDistanceDucking : m_seeingDistance);

			// Only a hit on the player collider itself counts, so any collider in between blocks
			// sight.
			bool rayCast = hit.collider == m_playerCollider;

			float dot = Vector3.Dot(transform.forward.normalized, toPlayer.normalized);
			// Maps the cosine to a rough angle linearly: dot 1 gives 0, dot 0.5 gives 45, and a
			// dot at or below 0 gives 90 because Lerp clamps.
			float ang = Mathf.Lerp(90,0,dot);			
			bool angle = ang < viewAngle;

			Debug.DrawRay(transform.position, m_raycastTo.position - transform.position);
			return rayCast && angle;
		}
	}

	private bool m_tracking;
	void Start () {

		m_cc = GetComponent<CharacterController>();
		StartCoroutine(Track());
	}


	IEnumerator Track ()
	{
		// Each MoveForward runs to its end before Turn starts, and Turn finishes before the next
		// move.
		while(true)			
		{
			yield return StartCoroutine(MoveForward());
			
			yield return StartCoroutine(Turn());
		}
	}


	void Update () {
		var canSee = CanSeePlayer;

		if (m_doomSound)
			m_doomSound.mute = !canSee;
				
		if (canSee) {
			// Seen and closer than 2 units counts as catching the player.
			if ((m_raycastTo.position - transform.position).magnitude < 2) {
                Application.LoadLevel("END");
			}
		}
	}


	IEnumerator MoveForward () {
		var moveDuration = 1f;
		var endTime = Time.time + moveDuration;
		do {
			var move = Vector3.zero;
			// Adds a downward pull of one unit per second while airborne, since the whole move is
			// scaled by deltaTime.
			if (!m_cc.isGrounded)
				move += Vector3.down;
			
			if (CanSeePlayer) {
				Quaternion toPlayer = Quaternion.LookRotation(m_playerCollider.transform.position - transform.position);
				// Turns toward the player at twice the normal turn rate, in degrees per second.
				transform.rotation = Quaternion.RotateTowards(transform.rotation, toPlayer, m_turningRate * Time.deltaTime * 2);					

				move += transform.forward * m_fastRate;
			}
			else
				move += transform.forward * m_slowRate;
			var last = transform.position;
			m_cc.Move(move * Time.deltaTime);
			yield return 1;


			if (!(Time.time < endTime))
				break; 
			// Also stops early when a frame's Move left the position exactly unchanged.
			if ((transform.position - last).magnitude <= 0)
				break;
		} while (true);
		
	}

	IEnumerator Turn() {
		
		// With the player in view Turn does nothing, so Track goes straight back to MoveForward.
		if (!CanSeePlayer) {
			// turn
			var turnTime = Random.Range(0.5f,1.5f);
			// A point one unit ahead shifted at most 0.7 sideways limits the heading change to
			// about 35 degrees.
			var targetPos = transform.position + transform.forward + Random.Range(-0.7f,0.7f) * transform.right;
			var targetRot = Quaternion.LookRotation(targetPos - transform.position);

			var elapsedTimeSinceTurnStart = 0f;
			while ( elapsedTimeSinceTurnStart < turnTime ) {
				transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRot, m_turningRate * Time.deltaTime);					
				yield return 1;
				elapsedTimeSinceTurnStart += Time.deltaTime;
			}
		}
	}
}
