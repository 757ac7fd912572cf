/*
 * Drives the Menu, Flow and Highscores scenes through the stub engine's frames, keys, taps and
 * button handlers, then checks positions, labels, time scale and the highscores file. The engine's
 * state is static and shared, so the constructor resets the quit flag and time scale and registers
 * the scene builders again. Each test gets its own temporary folder as the persistent data path,
 * and Dispose deletes it. A scene has to be loaded with Load before anything in it can be found,
 * because LoadLevel only takes effect at the next frame.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Each test loads the scenes that host/ registers and drives frames, keys and buttons through them.
public class GameTests : IDisposable {
	static readonly KeyCode Space = KeyCode.Space;
	/// <summary>
	/// The field initializer runs once for each test instance, so every test starts with an empty
	/// folder and no highscores file.
	/// </summary>
	readonly string folder = Directory.CreateTempSubdirectory().FullName;

	public GameTests() {
		// Saving and loading scores go through persistentDataPath, so this keeps highscores.txt
		// inside the per-test folder (see Highscores below).
		Application.persistentDataPath = folder;
		Engine.quit = false;
		Time.timeScale = 1;
		Scenes.Register();
	}

	public void Dispose() {
		Directory.Delete(folder, true);
	}

	static void Load(string scene) {
		Application.LoadLevel(scene);
		// LoadLevel only records the name, and this frame builds the scene and runs its Start
		// methods.
		Engine.Frame();
	}

	static void Click(string name) {
		GameObject.Find(name).GetComponent<Button>().onClick();
		// The extra frame applies any LoadLevel that the handler called, so the test can check the
		// new scene right away.
		Engine.Frame();
	}

	static Text Label(string name) {
		return GameObject.Find(name).GetComponent<Text>();
	}

	static Transform Ball => GameObject.Find("Ball").transform;
	static Wave Wave => GameObject.Find("Wave").GetComponent<Wave>();

	// Runs frames until the next one brings the ball to y (the centre is crossed at even y, the crest
	// reached at odd y), then that frame with the key or tap.
	static void At(float y, KeyCode? key = null, bool tap = false) {
		// At time scale 1 the ball climbs 0.1 a frame. For At(2) the loop stops once y reaches
		// 1.9, the first value not below 1.85, and the keyed frame then brings the ball to 2.0. A
		// faster time scale can overshoot the target.
		while (Ball.localPosition.y < y - 0.15f) {
			Engine.Frame();
		}
		Engine.Frame(key, tap);
	}

	// Two growths and a miss: the session's best is 1.
	static void PlayToBestOfOne() {
		At(2, Space);
		At(4, Space);
		At(5.5f, Space);
	}

	// Quits to the menu through the name panel.
	static void SaveAs(string name) {
		Click("Quit");
		Label("Text").text = name;
		Click("Save");
	}

	string Highscores => Path.Combine(folder, "highscores.txt");

	[Fact]
	public void MenuOpensTheScenesAndQuits() {
		// Each pass loads Menu again, because the click has left it.
		foreach ((string button, string scene) in new[] { ("Play", "Flow"), ("Highscores", "Highscores") }) {
			Load("Menu");
			Click(button);
			Assert.Equal(scene, Application.loadedLevelName);
		}
		Load("Menu");
		Click("Quit");
		Assert.True(Engine.quit);
		// Quit leaves the Menu scene loaded, so clearing the flag and pressing Escape on the same
		// scene checks the second way to quit.
		Engine.quit = false;
		Engine.Frame(KeyCode.Escape);
		Assert.True(Engine.quit);
	}

	[Fact]
	public void BallAndCameraRideTheWaveAndTheAmplitudeDecays() {
		Load("Flow");
		Wave.amplitude = 2;
		// Load's frame already moved the ball to y 0.1, so the first frame of this loop brings it
		// to 0.2.
		for (int step = 2; step < 40; step++) {
			Engine.Frame();
			Assert.Equal(0.1f * step, Ball.localPosition.y, 3);
			Assert.Equal(Wave.getX(Ball.localPosition.y), Ball.localPosition.x, 4);
			Assert.Equal(Ball.localPosition.x, Camera.main.transform.localPosition.x);
			Assert.Equal(Ball.localPosition.y, Camera.main.transform.localPosition.y);
		}
		// In 38 frames the amplitude falls from 2 to between 1.8 and 1.9, and after 1000 more
		// frames it has settled on the minimum.
		Assert.InRange(Wave.amplitude, 1.8f, 1.9f);
		for (int i = 0; i < 1000; i++) {
			Engine.Frame();
		}
		Assert.Equal(Wave.minAmplitude, Wave.amplitude);
	}

	[Fact]
	public void SpaceAtTheCentreGrowsTheWaveAndTheCombo() {
		Load("Flow");
		At(2, Space);
		At(3);
		Assert.True(Wave.amplitude > 1);
		Assert.Equal(1.01f, Time.timeScale, 4);
		At(4, Space);
		Engine.Frame();
		Assert.Equal("1", Label("ComboPoints").text);
		// One growth gives 1.01 and two give 1.01 squared, 1.0201.
		Assert.Equal(1.0201f, Time.timeScale, 4);
	}

	[Fact]
	public void AMissSlowsTheWaveAndBanksTheCombo() {
		Load("Flow");
		At(2, Space);
		At(4, Space);
		At(5.5f, Space);
		float amplitude = Wave.amplitude;
		At(7);
		Assert.True(Wave.amplitude < amplitude * 0.6f);
		Assert.Equal("Current score: 1", Label("CurrentScore").text);
		Assert.Equal("Highest score: 1", Label("HighestScore").text);
		Assert.Equal(1, Time.timeScale);
		// Three growths, then no growth for 0.7 of a period (2.8 in y).
		At(8, Space);
		At(10, Space);
		At(12, Space);
		// The last growth was at 12, so 14.6 is 2.6 past it, short of 2.8, and the combo is still
		// open. At 15.2, 3.2 past it, the combo has been banked into the score.
		At(14.6f);
		Assert.Equal("3", Label("ComboPoints").text);
		At(15.2f);
		Assert.Equal("Current score: 3", Label("CurrentScore").text);
		Assert.Equal("Highest score: 3", Label("HighestScore").text);
	}

	[Fact]
	public void ZAtTheCrestJumpsALane() {
		Load("Flow");
		MeshRenderer[] lanes = Ball.GetComponent<BallController>().backgrounds;
		MeshRenderer left = lanes[1];
		At(2, Space);
		At(4, Space);
		At(6, Space);
		At(7, KeyCode.Z);
		// The wave centre moves one lane, 6 units, to the left, and the backgrounds array is
		// reordered so the old left lane is now at index 2, under the ball.
		Assert.Equal(-6, Wave.transform.localPosition.x);
		Assert.Same(left, lanes[2]);
		Assert.Equal(new float[] { -18, -12, -6, 0, 6 }, lanes.Select(lane => lane.transform.localPosition.x));
		Assert.Equal(2.97f, Ball.localPosition.x - Wave.transform.localPosition.x, 1);
	}

	[Fact]
	public void QuitToMenuAsksForANameOnlyWhenTheBestQualifies() {
		Load("Flow");
		Click("Quit");
		Assert.NotNull(GameObject.Find("InputField"));
		Assert.Null(GameObject.Find("Quit"));
		// A full table whose lowest entry only ties the best is not beaten.
		File.WriteAllLines(Highscores, Enumerable.Range(1, 10).Select(i => i + ",p"));
		Load("Flow");
		PlayToBestOfOne();
		Click("Quit");
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	[Fact]
	public void SaveAddsTheNameInOrderAndLoadsTheMenu() {
		File.WriteAllLines(Highscores, new[] { "30,a", "0,b" });
		Load("Flow");
		PlayToBestOfOne();
		SaveAs("alice");
		// The file stays in descending order: alice's 1 goes between 30 and 0.
		Assert.Equal(new[] { "30,a", "1,alice", "0,b" }, File.ReadAllLines(Highscores));
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	[Fact]
	public void HighscoresShowTheTopTenAndReturnToTheMenu() {
		// Eleven entries with scores 20 down to 10: only the first ten are shown, ranked from 1,
		// and each line ends with a newline.
		File.WriteAllLines(Highscores, Enumerable.Range(0, 11).Select(i => (20 - i) + ",p" + i));
		Load("Highscores");
		Assert.Equal(string.Concat(Enumerable.Range(0, 10).Select(i => (i + 1) + ". p" + i + "\n")), Label("Names").text);
		Assert.Equal(string.Concat(Enumerable.Range(0, 10).Select(i => (20 - i) + "\n")), Label("Scores").text);
		Click("Menu");
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	[Fact]
	public void ScorerPointsAndBanking() {
		Load("Flow");
		Scorer scorer = GameObject.Find("Scorer").GetComponent<Scorer>();
		scorer.spaceHit();
		scorer.spaceHit();
		Assert.Equal("1", Label("ComboPoints").text);
		scorer.zHit(true);
		Assert.Equal("5", Label("ComboPoints").text);
		Assert.Equal("2", Label("ColorComboMultiplier").text);
		scorer.spaceHit();
		Assert.Equal("9", Label("ComboPoints").text);
		// missed returns the combo times the colour multiplier, 9 × 2 = 18, and resets the
		// multiplier to 1.
		Assert.Equal(18, scorer.missed());
		Assert.Equal("Current score: 18", Label("CurrentScore").text);
		Assert.Equal("1", Label("ColorComboMultiplier").text);
		scorer.zHit(true);
		scorer.zHit(false);
		Assert.Equal("Current score: 12", Label("CurrentScore").text);
		Assert.Equal("0", Label("ComboPoints").text);
		Assert.Equal("1", Label("ColorComboMultiplier").text);
		// The current score later falls to 12, but the highest score keeps 18.
		Assert.Equal("Highest score: 18", Label("HighestScore").text);
	}

	[Fact]
	public void ABeatenFullTableTakesATieBelowAndKeepsTen() {
		// Eight 5s, then a 1 and a 0. A best of 1 beats only the 0, goes below the existing 1, and
		// the 0 is dropped to keep ten lines.
		string[] table = Enumerable.Repeat("5,a", 8).Append("1,b").Append("0,z").ToArray();
		File.WriteAllLines(Highscores, table);
		Load("Flow");
		PlayToBestOfOne();
		SaveAs("alice");
		Assert.Equal(table.Take(9).Append("1,alice"), File.ReadAllLines(Highscores));
	}

	[Fact]
	public void AMalformedLineEndsTheLoadedList() {
		// Reading stops at "bad", so "20,b" is neither shown nor written back when the file is
		// saved again.
		File.WriteAllLines(Highscores, new[] { "30,a", "bad", "20,b" });
		Load("Highscores");
		Assert.Equal("1. a\n", Label("Names").text);
		Load("Flow");
		PlayToBestOfOne();
		SaveAs("alice");
		Assert.Equal(new[] { "30,a", "1,alice" }, File.ReadAllLines(Highscores));
	}

	[Fact]
	public void ZAwayFromTheCrestIsPunishedOnTheKeyAndOnceOnATap() {
		Load("Flow");
		float y = 0;
		// Off the crest, with the amplitude far from the threshold and then near it. A second
		// punishment on a tap would bank the emptied combo and show 0.
		foreach ((float amplitude, bool tap, int growths, string score) in new[] { (1f, false, 2, "1"), (1f, true, 3, "3"), (2.9f, false, 2, "1"), (2.9f, true, 3, "3") }) {
			for (int i = 0; i < growths; i++) {
				At(y += 2, Space);
			}
			At(y + 1.3f);
			// Forced just before the Z frame at y + 1.5, which is half a unit past the crest at y
			// + 1.
			Wave.amplitude = amplitude;
			At(y + 1.5f, tap ? null : KeyCode.Z, tap);
			Assert.Equal("Current score: " + score, Label("CurrentScore").text);
		}
	}
}
