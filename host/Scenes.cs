// The example's part of Unity: builds the three scenes as the scripts look them up, with their
// inspector values and their buttons wired.
using UnityEngine;
using UnityEngine.UI;

public static class Scenes {
	/// <summary>
	/// Engine.Frame calls the builder stored under a scene's name after clearing the old objects.
	/// The tests call this again in their constructor.
	/// </summary>
	public static void Register() {
		Engine.scenes["Menu"] = Menu;
		Engine.scenes["Flow"] = Flow;
		Engine.scenes["Highscores"] = Highscores;
	}

	static void Menu() {
		MenuNavigator menu = new GameObject("Menu", typeof(MenuNavigator)).GetComponent<MenuNavigator>();
		menu.ball = new GameObject("Ball").transform;
		// These object names are what the "click" command and the tests look up.
		AddButton("Play", menu.Play, null);
		AddButton("Highscores", menu.Highscore, null);
		AddButton("Quit", menu.Quit, null);
	}

	static void Flow() {
		// The wave moves before the ball in each fixed step.
		Wave wave = new GameObject("Wave", typeof(LineRenderer), typeof(Wave)).GetComponent<Wave>();
		wave.period = 4;
		wave.speed = 5;
		wave.threshold = 3;
		// The amplitude starts at its minimum, 0.5.
		wave.minAmplitude = wave.amplitude = 0.5f;
		wave.amplitudeFadeAwayFlatFactor = 0.001f;
		wave.amplitudeFadeAwayScalingFactor = 0.998f;
		wave.growScalingFactor = 1.5f;
		wave.growFlatFactor = 0.5f;
		wave.growthTime = 0.2f;
		wave.slowDownFactor = 0.5f;
		wave.slowDownTime = 0.2f;
		wave.growCloseEnough = 0.2f;
		wave.skipCloseEnough = 0.3f;
		wave.noGrowthPeriodFactor = 0.3f;
		wave.frameActiveFactor = 0.1f;
		wave.pulsatingBallFactor = 0.05f;
		wave.colorChangeTime = 0.5f;
		wave.cameraShakeTime = 0.3f;
		// Camera.main finds this camera, and the tests check that it follows the ball.
		new GameObject("Main Camera", typeof(Camera));

		GameObject ball = new GameObject("Ball", typeof(BallController));
		// 0 hit, 1 miss, 2 to 4 music.
		for (int i = 0; i < 5; i++) {
			// GetComponents returns components in the order they were added, so the loop order
			// fixes each source's index.
			ball.AddComponent<AudioSource>();
		}
		Add("TailParticles", ball, typeof(ParticleSystem), typeof(Renderer));
		GameObject ballParticles = Add("BallParticles", ball, typeof(ParticleSystem));
		Add("particle core glow", ballParticles, typeof(ParticleSystem));
		Add("particle glow slave birth", ballParticles, typeof(ParticleSystem));
		GameObject explosion = Add("Explosion", ball, typeof(ParticleSystem));
		foreach (string name in new string[] { "01", "02", "03", "04", "01_B" }) {
			Add(name, explosion, typeof(ParticleSystem));
		}
		BallController controller = ball.GetComponent<BallController>();
		controller.wave = wave;
		controller.timeScaleLevels = new float[] { 1.03f, 1.06f, 1.1f };
		controller.colorLevels = new Color[] { new Color(0, 0.5f, 1, 1), new Color(0, 1, 0.4f, 1), new Color(1, 0.9f, 0, 1), new Color(1, 0.2f, 0.2f, 1) };
		controller.frameActiveColor = Color.white;
		// Five lanes 6 units apart; index 2 is under the ball.
		controller.backgrounds = new MeshRenderer[5];
		// Lane x is 6 * (i - 2): -12, -6, 0, 6 and 12, so index 2 sits at 0.
		for (int i = 0; i < 5; i++) {
			GameObject lane = Add("Lane", null, typeof(MeshRenderer));
			lane.transform.localPosition = new Vector3(6 * (i - 2), 0, 1);
			Add("Particles", Add("Threshold", lane, typeof(MeshRenderer)), typeof(ParticleSystem));
			// Only the middle lane's Frame is active, so GameObject.Find("Frame") can only return
			// that one.
			Add("Frame", lane, typeof(MeshRenderer)).SetActive(i == 2);
			Add("Plate", lane, typeof(Renderer));
			// GetComponent on the lane object gives the lane's own renderer, not one of its
			// children's.
			controller.backgrounds[i] = lane.GetComponent<MeshRenderer>();
		}

		Scorer scorer = new GameObject("Scorer", typeof(Scorer)).GetComponent<Scorer>();
		scorer.textHighestScore = Label("HighestScore", "Highest score: 0", null);
		scorer.textCurrentScore = Label("CurrentScore", "Current score: 0", null);
		scorer.textCurrentComboPoints = Label("ComboPoints", "0", null);
		scorer.textColorComboMultiplier = Label("ColorComboMultiplier", "1", null);
		GameObject panel = Add("Panel", null);
		// The "type" command finds InputField and then its direct child named Text, so that name
		// must stay.
		Label("Text", "", Add("InputField", panel));
		AddButton("Save", scorer.SaveResults, panel);
		controller.scorer = scorer;
		// Chained assignments give the controller and the scorer the same panel transform and the
		// same quit button.
		controller.panel = scorer.panel = panel.transform;
		controller.quitButton = scorer.quitButton = AddButton("Quit", controller.QuitToMenu, null);
	}

	static void Highscores() {
		HighscoresNavigator navigator = new GameObject("Highscores", typeof(HighscoresNavigator)).GetComponent<HighscoresNavigator>();
		navigator.resultsLeft = Label("Names", "", null);
		navigator.resultsRight = Label("Scores", "", null);
		AddButton("Menu", navigator.Menu, null);
	}

	static GameObject Add(string name, GameObject parent, params Type[] components) {
		GameObject created = new GameObject(name, components);
		// A null parent leaves the object at the root, and SetParent(null) on a new object changes
		// nothing.
		created.transform.SetParent(parent?.transform);
		return created;
	}

	static Text Label(string name, string text, GameObject parent) {
		Text label = Add(name, parent, typeof(Text)).GetComponent<Text>();
		label.text = text;
		return label;
	}

	/// <summary>
	/// The Button is returned so that Flow can hand the same quit button to both the controller and
	/// the scorer.
	/// </summary>
	static Button AddButton(string name, Action onClick, GameObject parent) {
		Button button = Add(name, parent, typeof(Button)).GetComponent<Button>();
		button.onClick = onClick;
		return button;
	}
}
