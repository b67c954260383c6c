/*
 * Handles the player's footsteps, crouch camera, stamina and run speed. Each frame it eases the
 * camera toward the crouch or normal spot while control is on, plays a step clip every step
 * distance, builds or recovers tiredness from actual speed, and sets the motor's forward speed
 * from crouching, being winded or recent W/Up taps. A looping coroutine pants louder and more
 * often as tiredness rises.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[ RequireComponent(typeof(CharacterController)) ]
public class MovementManager : MonoBehaviour {

	[ SerializeField ] float m_stepDistance = 0.6f;
	[ SerializeField ] AudioClip[] m_stepSounds;
	[ SerializeField ] AudioClip[] m_pantSounds;

	[ SerializeField ] Transform m_crouchTransform;
	
	[ SerializeField ] List<float> m_runTapTimes = new List<float>();

	[ SerializeField ] float m_tireRate = 0.1f;
	[ SerializeField ] float m_recoveryRate = 0.1f;
	[ SerializeField ] float m_penaltyRecoveryRate = 0.05f;
	[ SerializeField ] float m_tirednessPenaltyThreshold = 1f;
	[ SerializeField ] float m_maxTiredness = 2;

	[ SerializeField ] float m_minPantFreq = 0.5f;
	[ SerializeField ] float m_maxPantFreq = 2;

	[ SerializeField ] float m_minPantVolume = 0.1f;
	[ SerializeField ] float m_maxPantVolume = 0.5f;

	[ SerializeField ] float m_tapWindow = 1;
	[ SerializeField ] float m_crouchSpeed = 1.5f;
	[ SerializeField ] float m_minWalkSpeed = 3;
	[ SerializeField ] float m_maxRunBoost = 6;
	[ SerializeField ] float m_maxTapsPerSecond = 6;

	
	[ SerializeField ] Camera m_cam;
	
	private Vector3 m_lastStepPosition;	
	
	private int m_pantSfxCounter = 0;
	private int m_stepSfxCounter = 0;
	float m_currentStepDistance = 0;
	
	float m_tiredness = 0;

	private CharacterController cc;
	private CharacterMotor cm;

	private Vector3 m_normalCamPosition;

	void Start () {
		cc = GetComponent<CharacterController>();
		cm = GetComponent<CharacterMotor>();
		m_lastStepPosition = transform.position;
		m_currentStepDistance = m_stepDistance;
		StartCoroutine(Panting());

		m_normalCamPosition = m_cam.transform.localPosition;
	}


	private bool Winded { get;set; }
	
	void Update () {
		
		var ducking = false;
		if (Player.InControl) {
			var camPos = m_cam.transform.localPosition;
			
			// interpolate camera
			if (Input.GetKey(KeyCode.Space)) {
				ducking = true;
				// Covers 10% of the remaining gap each frame, so the camera eases in and its speed
				// depends on frame rate.
				camPos += (m_crouchTransform.localPosition - camPos) * 0.1f;
			}
			else {
				camPos += (m_normalCamPosition - camPos) * 0.1f;
			}
			m_cam.transform.localPosition = camPos;
		}
		
		// steps
		if ((transform.position - m_lastStepPosition).magnitude > m_currentStepDistance) {
			m_currentStepDistance = m_stepDistance;
			m_stepSfxCounter = (m_stepSfxCounter + UnityEngine.Random.Range(1,3)) % m_stepSounds.Length;
			
			var onWater = false;
			RaycastHit hit;
			Physics.Raycast(transform.position, Vector3.down, out hit);
			// Steps over an object named lake play at about double pitch.
			if (hit.collider.name == "lake") {
				onWater = true;
			}
			
			GameObject go = new GameObject("One shot audio");			
			AudioClip clip = m_stepSounds[m_stepSfxCounter];			
			go.transform.position = transform.position;					
			AudioSource source = (AudioSource) go.AddComponent("AudioSource");			
			source.clip = clip;	
			// Half volume, halved again while ducking.
			source.volume = 0.5f * (ducking? 0.5f : 1);
			source.pitch = onWater ? UnityEngine.Random.Range(1.8f,2.2f) : UnityEngine.Random.Range(0.8f,1.2f); 
			source.Play();					
			GameObject.Destroy(go,clip.length);
			m_lastStepPosition = transform.position;
		}	
		
		
		if (cc.velocity.magnitude > m_crouchSpeed) {
			// Tiredness grows with actual speed: at 5 units per second with the default rate 0.1,
			// it adds 0.5 per second.
			m_tiredness += cc.velocity.magnitude * m_tireRate * Time.deltaTime;
		}
		else {
			// Above the penalty threshold, recovery uses the slower penalty rate (defaults 0.05
			// against 0.1).
			m_tiredness -= (m_tiredness > m_tirednessPenaltyThreshold ? m_penaltyRecoveryRate : m_recoveryRate) * Time.deltaTime;
		}
		// Winded works with hysteresis: it turns on only when tiredness passes the max before
		// clamping, and stays on until tiredness drops below the penalty threshold.
		if (m_tiredness < m_tirednessPenaltyThreshold) Winded = false;
		if (m_tiredness > m_maxTiredness) Winded = true;
		m_tiredness = Mathf.Clamp(m_tiredness,0,m_maxTiredness);
		
		
		// walk sim
		if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow)) {
			m_runTapTimes.Add(Time.time);
		}
		// Drops taps older than the tap window, so the count is the number of taps in the last
		// window (one second by default).
		while (m_runTapTimes.Count > 0 && m_runTapTimes[0] < Time.time - m_tapWindow) {
			m_runTapTimes.RemoveAt(0);
		}
		// Six taps in the window give full intensity; three taps give 0.5, so the defaults yield 3
		// + 6 × 0.5 = 6 units per second.
		var runIntensity = Mathf.InverseLerp(0, m_maxTapsPerSecond, m_runTapTimes.Count);

		// Crouching takes priority over both being winded and running.
		if (ducking) {
			cm.movement.maxForwardSpeed = m_crouchSpeed;
		}
		else if (Winded) { // move normally
			cm.movement.maxForwardSpeed = m_minWalkSpeed;
		}
		else { // can run!
			cm.movement.maxForwardSpeed = m_minWalkSpeed + Mathf.Lerp(0, m_maxRunBoost, runIntensity);
		}
		
	}
	
	
	IEnumerator Panting() {		
		while (true) {
			m_pantSfxCounter = (m_pantSfxCounter + UnityEngine.Random.Range(1,3)) % m_pantSounds.Length;
			audio.clip = m_pantSounds[m_pantSfxCounter];
			var tI = Mathf.InverseLerp(0,m_maxTiredness,m_tiredness);
			audio.volume = Mathf.Lerp(m_minPantVolume,m_maxPantVolume,tI);
			audio.Play();
			
			// The wait moves from 1/minFreq to 1/maxFreq, so the defaults go from 2 seconds at
			// rest to 0.5 seconds at full tiredness.
			yield return new WaitForSeconds(Mathf.Lerp(1/m_minPantFreq, 1/m_maxPantFreq, tI));
		}
	}
}
