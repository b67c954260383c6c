/*
 * Plays a footstep clip each time the object has moved farther than the step distance from where
 * the last step sounded, using a throwaway audio object placed at its position.
 */
using UnityEngine;

[ RequireComponent(typeof(CharacterController)) ]
public class EnemyStepper : MonoBehaviour {

	[ SerializeField ] float m_stepDistance = 0.6f;
	[ SerializeField ] AudioClip[] m_stepSounds;

	private Vector3 m_lastStepPosition;
	private int m_stepSfxCounter = 0;
	float m_currentStepDistance = 0;		
			
	void Start () {
		m_lastStepPosition = transform.position;
		m_currentStepDistance = m_stepDistance;
	}
	
	void Update () {
		if ((transform.position - m_lastStepPosition).magnitude > m_currentStepDistance) {
			m_currentStepDistance = m_stepDistance;

			// Advances the clip index by 1 or 2, since integer Random.Range excludes 3, and wraps
			// it; with four clips, index 3 plus 2 gives 1.
			m_stepSfxCounter = (m_stepSfxCounter + Random.Range(1,3)) % m_stepSounds.Length;
			GameObject go = new GameObject("One shot audio");			
			AudioClip clip = m_stepSounds[m_stepSfxCounter];			
			go.transform.position = transform.position;					
			AudioSource source = (AudioSource) go.AddComponent("AudioSource");			
			source.clip = clip;	
			source.volume = 1.5f;
			source.Play();					
			GameObject.Destroy(go,clip.length);
			m_lastStepPosition = transform.position;
		}	
	}
}
