// Stand-ins for the engine's two stock first-person scripts that the player carries: CharacterMotor
// walks its controller by the movement keys, MouseLook turns its object by the mouse.
using UnityEngine;

public class CharacterMotor : MonoBehaviour {

	public class Movement {
		public float maxForwardSpeed = 3;
	}

	public Movement movement = new Movement();

	void Update() {
		var cc = GetComponent<CharacterController>();
		Vector3 move = transform.forward * Input.GetAxis("Vertical") + transform.right * Input.GetAxis("Horizontal");
		if (move.magnitude > 1) move = move.normalized;
		move = move * movement.maxForwardSpeed;
		if (!cc.isGrounded) move = move + Vector3.down * 10;
		cc.Move(move * Time.deltaTime);
	}
}

public class MouseLook : MonoBehaviour {

	// One degree about the vertical axis for each unit of "Mouse X".
	void Update() {
		transform.rotation = Quaternion.AngleAxis(Input.GetAxis("Mouse X"), Vector3.up) * transform.rotation;
	}
}
