/*
 * Menu buttons load the game or high-score scene or quit, and each frame the menu ball swings up
 * to 5 units either side in x.
 */
using UnityEngine;

public class MenuNavigator : MonoBehaviour {

	public Transform ball;
	
	public void Play() {
		Application.LoadLevel("Flow");
	}

	public void Highscore() {
		Application.LoadLevel("Highscores");
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Application.Quit();
		}
		Vector3 pos = ball.localPosition;
		pos.x = Mathf.Sin(Time.time*1.5f)*5.0f;
		ball.localPosition = pos;
	}
	
	public void Quit() {
		Application.Quit();
	}
}
