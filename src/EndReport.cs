/*
 * Shows ending text chosen by Note's static win flag and found count, then after four seconds
 * waits for any key press and quits the application.
 */
using UnityEngine;
using System.Collections;

public class EndReport : MonoBehaviour {

	IEnumerator Start () {
		if (Note.s_won) {			
			guiText.text = "You found all the locations.\n\nUnfortunately for you, as for many, your flight was in vain.\n\nYou will be brought to justice\nand they will never be.\n\nTHE END.";
		}
		else {
			guiText.text= "You found " + Note.s_found + " of 5 locations. \n\n THE END.";
		}
		yield return new WaitForSeconds(4);		

		while (!Input.anyKeyDown)
			yield return 1;

		Debug.Log("QUIT");
		Application.Quit ();
	}
}
