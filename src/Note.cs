/*
 * Handles one readable note. Touching it as the player or clicking it flies the camera to face it,
 * waits for a click, Space, S or Down, shows its linked monster, and flies back. The found count
 * is static and reset on wake. Three or more found notes start the sky watcher, and the fifth sets
 * the win flag and starts the endgame rush. Only one note shows at a time.
 */
using UnityEngine;
using System.Collections;

[ RequireComponent(typeof(AudioSource)) ]
public class Note : MonoBehaviour {

	[ SerializeField ] float m_transitionDuration = 0.5f;
    [ SerializeField ] GameObject m_activateThis;
	
	/// <summary>
	/// Stops a found note from being counted again, by trigger or by click.
	/// </summary>
	bool m_found;
    public static int s_found;
    public static bool s_won = false;
	static bool s_showingNote;

	public void OnInteract() {
		Debug.Log("OnInteract Note: " + name);
		if (m_found)
			return;

		StartCoroutine(ShowNote());
	}

    public void OnTriggerEnter(Collider c)
    {        
        Debug.Log("lol");
        if (m_found)
            return;
        
        if (c.gameObject.GetComponent<Player>() != null)
        {
            StartCoroutine(ShowNote());
        }
    }

    /// <summary>
    /// Sets the linked object and its direct children active together.
    /// </summary>
    bool MonsterAlive {
        set { 
            m_activateThis.active = value;
            foreach (Transform child in m_activateThis.transform)
                child.gameObject.active = value;
        }
    }

	IEnumerator ShowNote () {

		// A note reached while another is showing is left uncounted and unmarked, so it can still
		// be found later.
		if (s_showingNote)
			yield break;

        // Set before the first yield, so a trigger and a click in the same frame can't both count
        // the note.
        m_found = true;
        s_found++;
		s_showingNote = true;
        Player.InControl = false;
        Camera cam = Player.Cam;

		Vector3 originalPos = cam.transform.position;
		Quaternion originalRot = cam.transform.rotation;

		// Places the camera 1.8 times the note's vertical scale back along its forward axis,
		// looking along that axis with the note's up.
		Vector3 targetPos = transform.position - transform.forward * transform.lossyScale.y * 1.8f;

		Quaternion targetRot = new Quaternion();
		targetRot.SetLookRotation(transform.position - targetPos, transform.up);

		var elapsedTimeSinceTransitionStart = 0f;

		while (elapsedTimeSinceTransitionStart < m_transitionDuration) {
			float p = Mathf.SmoothStep(0, 1, elapsedTimeSinceTransitionStart / m_transitionDuration);
			cam.transform.position = Vector3.Lerp(originalPos, targetPos, p);
			cam.transform.rotation = Quaternion.Lerp(originalRot, targetRot, p);
			yield return 1;

			elapsedTimeSinceTransitionStart += Time.deltaTime;
		}

        audio.Stop();

        cam.transform.rotation = targetRot;
		cam.transform.position = targetPos;
		// The camera stays pinned, and with control off the motor and mouse look stay disabled.
		while (!Input.GetMouseButtonDown(0) && !Input.GetKeyDown(KeyCode.Space) && !Input.GetKeyDown(KeyCode.S) && !Input.GetKeyDown(KeyCode.DownArrow))
			yield return 1;

        MonsterAlive = true;
        
        elapsedTimeSinceTransitionStart = 0;
		while (elapsedTimeSinceTransitionStart < m_transitionDuration) {
			// Runs the same curve in reverse, taking p from 1 down to 0.
			float p = 1 - Mathf.SmoothStep(0, 1, elapsedTimeSinceTransitionStart / m_transitionDuration);
			cam.transform.position = Vector3.Lerp(originalPos, targetPos, p);
			cam.transform.rotation = Quaternion.Lerp(originalRot, targetRot, p);
			yield return 1;
			elapsedTimeSinceTransitionStart += Time.deltaTime;
		}

		// Snaps back exactly, then restores control and clears the shared flag.
		cam.transform.position = originalPos;
		cam.transform.rotation = originalRot;	
		Player.InControl = true;
		s_showingNote = false;

        // Runs again on each later note; SkyMonster.Go ignores repeat calls.
        if (s_found >= 3)
        {
            SkyMonster.Go();
        }

        // Each note counts once, so the fifth note read wins.
        if (s_found == 5)
        {
            s_won = true;
            EndGameRush.EndGameGoNow();
        }
	}

    void Awake()
    {
        // A new level starts a new count with no note shown.
        s_found = 0;
        s_won = false;
        s_showingNote = false;
        MonsterAlive = false;
    }
}
