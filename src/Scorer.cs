/*
 * Keeps score: spaceHit and zHit build combo points and a color multiplier, and a zHit on a new
 * color or a miss adds combo times multiplier to the current score. missed also resets the run and
 * returns its total. The best session total is then checked by checkForHighscores against a
 * top-ten file, and SaveResults writes that file back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class Scorer : MonoBehaviour {
	public Text textHighestScore, textCurrentScore, textCurrentComboPoints, textColorComboMultiplier;
	public Transform panel;
	public Button quitButton;
	/// <summary>
	/// colorComboMultiplier alone starts at 1; the other counters start at 0.
	/// </summary>
	private int currentScore, highestScore, currentComboPoints, spacesInARow, hitCount, colorComboMultiplier = 1;
	private string highscoreFilename;
	private List<KeyValuePair<int, string>> highscoreList = new List<KeyValuePair<int, string>>();

	void Start () {
		highscoreFilename = Application.persistentDataPath + "/highscores.txt";
		panel.gameObject.SetActive(false);
		// An empty file lets checkForHighscores open a reader without a missing-file error.
		if(!File.Exists(highscoreFilename)){
			File.Create(highscoreFilename).Close();
		}
	}

	public void spaceHit(){
		hitCount++;
		spacesInARow++;
		// spacesInARow was just raised above zero, so this adds hitCount minus one: after a reset,
		// three spaces add 0, 1 and 2.
		currentComboPoints += hitCount - (spacesInARow > 0 ? 1 : 0);
		textCurrentComboPoints.text = "" + currentComboPoints;
	}

	public void zHit(bool sameColorHit){
		hitCount += 2;
		spacesInARow = 0;
		// hitCount is not reset here, so each hit adds more until missed clears it.
		currentComboPoints += hitCount;
		if(sameColorHit){
			colorComboMultiplier++;
		}else{
			currentScore += currentComboPoints * colorComboMultiplier;
			textCurrentScore.text = "Current score: " + currentScore;
			currentComboPoints = 0;
			colorComboMultiplier = 1;
		}
		textCurrentComboPoints.text = "" + currentComboPoints;
		textColorComboMultiplier.text = "" + colorComboMultiplier;
	}

	public int missed(){
		currentScore += currentComboPoints * colorComboMultiplier;
		textCurrentScore.text = "Current score: " + currentScore;
		currentComboPoints = 0;
		textCurrentComboPoints.text = "" + currentComboPoints;
		colorComboMultiplier = 1;
		textColorComboMultiplier.text = "" + colorComboMultiplier;
		hitCount = 0;
		spacesInARow = 0;
		if(currentScore > highestScore){
			highestScore = currentScore;
			textHighestScore.text = "Highest score: " + highestScore;
		}
		int temp = currentScore;
		currentScore = 0;
		return temp;
	}

	public void checkForHighscores(){
		// Load highscores:
		string line;
		highscoreList.Clear();
		try{
			StreamReader reader = new StreamReader(highscoreFilename, System.Text.Encoding.UTF8);
			using (reader){
				do{
					line = reader.ReadLine();
					if(line != null){
						// Splitting into at most two parts keeps commas inside the name; a line
						// without a comma or with a non-numeric score throws and is caught below,
						// keeping the entries read so far.
						string[] entries = line.Split(new char[] { ',' }, 2);
						highscoreList.Add(new KeyValuePair<int,string>(int.Parse(entries[0]), entries[1]));
						if(highscoreList.Count == 10){
							break;
						}
					}
				}while(line != null);
				reader.Close();
			}
		}catch(Exception e){
			Debug.LogError("Failed to load highscores file: " + e.Message);
		}

		// Check if highscores savable:
		bool canSave = highscoreList.Count < 10;
		foreach(KeyValuePair<int, string> pair in highscoreList) {
			if(pair.Key < highestScore){
				canSave = true;
				break;
			}
		}
		if(canSave){
			panel.gameObject.SetActive(true);
			quitButton.gameObject.SetActive(false);
		}else{
			Application.LoadLevel("Menu");
		}
	}

	public void SaveResults(){
		highscoreList.Add(new KeyValuePair<int,string>(highestScore, panel.Find("InputField").Find("Text").GetComponent<Text>().text));
		// With the list sorted highest first, one pass moves the new entry up: [50, 30] plus 40
		// becomes [50, 40, 30]; a tie stays below the older entry.
		for(int i = highscoreList.Count - 1; i > 0; i--){
			if(highscoreList[i].Key > highscoreList[i - 1].Key){
				KeyValuePair<int, string> temp = highscoreList[i];
				highscoreList[i] = highscoreList[i - 1];
				highscoreList[i - 1] = temp;
			}else{
				break;
			}
		}
		while(highscoreList.Count > 10)
			highscoreList.RemoveAt(highscoreList.Count - 1);

		// Overwrites the whole file with the trimmed list, one score,name line each.
		StreamWriter writer = File.CreateText(highscoreFilename);
		foreach(KeyValuePair<int, string> pair in highscoreList){
			writer.WriteLine("{0},{1}", pair.Key, pair.Value);
		}
		writer.Close();

		// Close and load menu:
		panel.gameObject.SetActive(false);
		quitButton.gameObject.SetActive(true);
		Application.LoadLevel("Menu");
	}
}
