/*
 * Loads the level named "The Scene" when StartGameNow is called.
 */
using UnityEngine;
public class StartGame : MonoBehaviour {

    public void StartGameNow()
    {
        Application.LoadLevel("The Scene");
    }
}
