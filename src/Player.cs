/*
 * Gives other scripts static access to the current player: its camera, whether Space is held, and
 * a control switch that turns its motor and mouse-look components on or off. Each left click
 * raycasts from the camera and sends OnInteract to whatever it hits within reach.
 */
using UnityEngine;

public class Player : MonoBehaviour {
    static Player s_instance;
    [ SerializeField ] private Camera m_camera;

    [ SerializeField ] float m_interactDistance = 1;

    /// <summary>
    /// Static, and set again when a new level's player wakes.
    /// </summary>
    static bool s_inControl = true;
    
    void Awake() {
        s_instance = this;
        s_inControl = true;
    }

    public static bool InControl {
        get { return s_inControl;  }
        set {
            s_inControl = value;
            // Needs a woken player; it affects the first motor found in the children and every
            // mouse look.
            s_instance.GetComponentInChildren<CharacterMotor>().enabled = value;
            foreach (MouseLook m in s_instance.GetComponentsInChildren<MouseLook>()) {
                m.enabled = value;
            }
        }
    }


    public static Camera Cam {
        get { return s_instance.m_camera; }
    }

    public static bool Ducking {
        get { return Input.GetKey(KeyCode.Space); }
    }

	void Start () {
	
	}
	
	void Update () {

        RaycastHit hit;
        if (Input.GetMouseButtonDown(0) && Physics.Raycast(m_camera.transform.position, m_camera.transform.forward, out hit, m_interactDistance)) {
            Debug.Log("hit " + hit.transform.name);
            // DontRequireReceiver lets clicks on objects without OnInteract pass silently.
            hit.transform.gameObject.SendMessage("OnInteract", null, SendMessageOptions.DontRequireReceiver);
            
        }
	}
}
