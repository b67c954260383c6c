/*
 * Runs a single sky watcher through static calls. Go plays its animation and starts an endless
 * loop that turns it, for 2.5 to 4.5 seconds at a time, toward either a point just below it or the
 * player when seen. Teleport stops the animation, moves its root over the player target and starts
 * the end rush, after which ducking no longer shortens its sight. Seeing the player within 2 units
 * loads the END level, and LitUp passes its sight to ground monsters.
 */
using UnityEngine;
using System.Collections;


public class SkyMonster : MonoBehaviour {

	[ SerializeField ] private Transform m_raycastTo;
	[ SerializeField ] private Collider m_playerCollider;
	[ SerializeField ] private float m_viewAngle;
	[ SerializeField ] private float m_turningRate;
	[ SerializeField ] private float m_seeingDistance;
	[ SerializeField ] private float m_seeingDistanceDucking;
	[ SerializeField ] private Animation m_animation;
	[ SerializeField ] private Transform m_root;

    static SkyMonster s_instance = null;

    static bool s_gone = false;
    static bool s_endRush = false;
    
    public static bool LitUp
    {
        // Needs a watcher woken in the current level.
        get { return s_instance.CanSeePlayer; }
    }

    public static void Go() {
        // s_gone is reset when a level wakes a new watcher, so it starts at most once per level.
        if (s_gone == false) {
            s_gone = true;
            s_instance.m_animation.Play();
            s_instance.StartCoroutine(s_instance.Track());
        }
    }


    public static void Teleport()
    {
        s_instance.m_animation.Stop();
        // Keeps the root's height and copies only x and z, so the root ends straight above or
        // below the target.
        Vector3 pos = s_instance.m_root.transform.position;
        pos.x = s_instance.m_raycastTo.position.x;
        pos.z = s_instance.m_raycastTo.position.z;
        s_instance.m_root.transform.position = pos;
        s_endRush = true;
    }


    private bool CanSeePlayer {
        get {
            RaycastHit hit;
            Physics.Raycast(transform.position, m_raycastTo.position - transform.position, out hit, Player.Ducking && !s_endRush ? m_seeingDistanceDucking : m_seeingDistance);

            bool rayCast = hit.collider == m_playerCollider;

            float dot = Vector3.Dot(transform.forward.normalized, (m_raycastTo.position - transform.position).normalized);
            // Same rough angle as the ground monster: dot 0.5 gives 45, and a dot at or below 0
            // gives 90.
            float ang = Mathf.Lerp(90, 0, dot);
            bool angle = ang < m_viewAngle;

            return rayCast && angle;
        }
    }

	private bool m_tracking;

    void Awake() {
        s_instance = this;
        // Statics survive level loads, so each new level's watcher clears the flags.
        s_gone = false;
        s_endRush = false;
    }
	

	IEnumerator Track ()
	{
		while(true)			
		{
			yield return StartCoroutine(Turn());
		}
	}


	void Update () {
		if (CanSeePlayer) {
			if ((m_raycastTo.position - transform.position).magnitude < 2) {
                Application.LoadLevel("END");
			}
		}
	}

	IEnumerator Turn() {

        Vector3 targetPos;
		// Unseen, it aims one unit below with up to 0.2 of drift in x and z, so it mostly looks
		// down.
		if (!CanSeePlayer) {
			// turn			
			targetPos = transform.position + Vector3.down + Random.Range(-0.2f,0.2f) * Vector3.right + Random.Range(-0.2f, 0.2f) * Vector3.forward;			
		}
		else {
            targetPos = m_raycastTo.position;
		}

        // The turn always lasts the full random time, even after the aim is reached, which sets
        // how often it re-aims.
        var turnTime = Random.Range(2.5f, 4.5f);
        var targetRot = Quaternion.LookRotation(targetPos - transform.position);

        var elapsedTimeSinceTurnStart = 0f;
        while (elapsedTimeSinceTurnStart < turnTime)
        {
            // The turning rate is in degrees per second.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRot, m_turningRate * Time.deltaTime);					
            yield return 1;
            elapsedTimeSinceTurnStart += Time.deltaTime;
        }

	}
}
