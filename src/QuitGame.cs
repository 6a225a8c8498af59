/*
 * Quit calls Application.Quit, which Unity ignores while running in the editor.
 */
using UnityEngine;

public class QuitGame : MonoBehaviour {

	public void Quit(){
		Application.Quit ();
	}
}
