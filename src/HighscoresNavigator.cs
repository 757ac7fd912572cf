/*
 * Shows the high-score list. On start it reads up to ten lines of score,name from a file in
 * persistent storage, creating an empty file if none exists. It prints ranks with names in one
 * text and scores in the other, in file order. Escape quits and Menu returns to the menu scene.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text;

public class HighscoresNavigator : MonoBehaviour {
	private string highscoreFilename;
	public Text resultsLeft;
	public Text resultsRight;
	
	// Use this for initialization
	void Start () {
		highscoreFilename = Application.persistentDataPath + "/highscores.txt";
		if (!File.Exists(highscoreFilename)) {
			// Close releases the handle so the reader below can open the file.
			File.Create(highscoreFilename).Close();
		}
		List<KeyValuePair<int, string>> highscores = new List<KeyValuePair<int, string>>();
		try {
			string line;
			StreamReader theReader = new StreamReader(highscoreFilename, Encoding.UTF8);
			using (theReader) {
				do {
					line = theReader.ReadLine();
					if (line != null) {
						// Splitting at the first comma only keeps any commas inside the name; a
						// bad number or a line without a comma throws, is logged, and leaves the
						// entries read so far.
						string[] entries = line.Split (new char[] { ',' }, 2);
						highscores.Add(new KeyValuePair<int, string>(int.Parse(entries[0]), entries[1]));
						if (highscores.Count == 10) {
							break;
						}
					}
				} while (line != null);
				theReader.Close();
			}
		} catch (System.Exception e) {
			Debug.LogError("Failed to load highscores file: " + e.Message);
		}
		resultsLeft.text = string.Empty;
		for (int i = 0; i < highscores.Count; i++) {
			resultsLeft.text += (i+1) + ". " + highscores[i].Value + "\n";
		}
		resultsRight.text = string.Empty;
		for (int i = 0; i < highscores.Count; i++) {
			resultsRight.text += highscores[i].Key + "\n";
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Application.Quit();
		}
	}
	
	public void Menu() {
		Application.LoadLevel("Menu");
	}
}
