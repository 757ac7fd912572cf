/*
 * Drives the ball in the play scene. Each fixed step it moves the ball up along the wave's path
 * and drags five background tiles and the camera with it. Particle sizes, plate and threshold
 * tints, emission and music volume all follow the ratio of wave amplitude to threshold. Each frame
 * Update reads Space, Z and touches: a well-timed press grows the wave and raises the combo, and a
 * skip near the threshold shifts the tiles sideways. A mistimed press or a long gap eases the
 * amplitude down and breaks the combo. The combo sets Time.timeScale, which picks the ball's
 * colour level, and setBallColor repaints particles and tiles every fixed step.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class BallController : MonoBehaviour {
	public Wave wave;
	public MeshRenderer[] backgrounds;
	public Color[] colorLevels;
	public float[] timeScaleLevels;
	public Color frameActiveColor;
	public Scorer scorer;
	public Button quitButton;
	public Transform panel;
	private float verticalPosition;
	private float lastX;
	private int combo;
	/// <summary>
	/// Y position of the last growth press; starting far below zero lets the very first press pass
	/// the spacing check in Update.
	/// </summary>
	private float lastGrowthSpot = -1000;
	private AudioSource soundHit;
	private AudioSource soundMiss;
	private bool cancelMusicStop;
	private ParticleSystem tailParticles;
	private ParticleSystem ballParticles;
	private ParticleSystem explosionParticles;
	private float mainVolume;
	private Color ballColor;
	private bool myColorRight;
	/// <summary>
	/// Index into colorLevels for the colour painted on the plate opposite the ball's own colour;
	/// myColorRight picks which side gets which.
	/// </summary>
	private int theOtherColorIndex;
	/// <summary>
	/// Frame count when the pulse began, or -1 while the amplitude is below the pulse level.
	/// </summary>
	private int pulsatingBallStart = -1;
		
	// Use this for initialization
	void Start () {
		// setBallColor runs before resetSideColors here, so the first paint uses the default side
		// flag and other-colour index 0; it also caches the particle systems that FixedUpdate and
		// breakCombo rely on.
		ballColor = colorLevels[0];
		setBallColor(ballColor);
		// Audio sources are taken by position: 0 is the hit sound, 1 the miss sound, and
		// FixedUpdate drives the volumes of 2 to 4, so the object needs at least five.
		soundHit = this.GetComponents<AudioSource>()[0];
		soundMiss = this.GetComponents<AudioSource>()[1];
		resetSideColors();
	}
	
	/// <summary>
	/// Picks at random which side shows the ball's own colour and which colorLevels entry the other
	/// side shows; called at start, after every skip and after every broken combo.
	/// </summary>
	private void resetSideColors() {
		myColorRight = Random.Range(0, 2) == 0;
		theOtherColorIndex = Random.Range(0, colorLevels.Length);
	}
	
	/// <summary>
	/// Applies one colour to the ball's tail, glow and explosion particles and to the centre tiles,
	/// caching the particle references other methods use. Tile tints are set at full HSV value and
	/// keep each material's existing alpha, so alphas written earlier in the same FixedUpdate
	/// survive.
	/// </summary>
	private void setBallColor(Color color) {
		tailParticles = transform.Find("TailParticles").GetComponent<ParticleSystem>();
		transform.Find("TailParticles").GetComponent<Renderer>().material.SetColor("_TintColor", color);
		ballParticles = transform.Find("BallParticles").GetComponent<ParticleSystem>();
		// Both glow systems get the same gradient: transparent at birth, nearly opaque (245/255)
		// by 0.325 of lifetime, then fading out while the colour darkens to half.
		ParticleSystem glowParticles = ballParticles.transform.Find("particle core glow").GetComponent<ParticleSystem>();
		ParticleSystem.ColorOverLifetimeModule cm = glowParticles.colorOverLifetime;
		Gradient gradient = new Gradient();
		gradient.SetKeys(
			new GradientColorKey[] { new GradientColorKey(color, 0.312f), new GradientColorKey(color*0.5f, 0.706f) },
			new GradientAlphaKey[] { new GradientAlphaKey(0.0f, 0.0f), new GradientAlphaKey(245.0f/255.0f, 0.325f), new GradientAlphaKey(0.0f, 1.0f) }
		);
		cm.color = gradient;
		glowParticles = ballParticles.transform.Find("particle glow slave birth").GetComponent<ParticleSystem>();
		cm = glowParticles.colorOverLifetime;
		gradient = new Gradient();
		gradient.SetKeys(
			new GradientColorKey[] { new GradientColorKey(color, 0.312f), new GradientColorKey(color*0.5f, 0.706f) },
			new GradientAlphaKey[] { new GradientAlphaKey(0.0f, 0.0f), new GradientAlphaKey(245.0f/255.0f, 0.325f), new GradientAlphaKey(0.0f, 1.0f) }
		);
		cm.color = gradient;
		explosionParticles = transform.Find("Explosion").GetComponent<ParticleSystem>();
		// Explosion children 01 and 04 fade from the colour to half of it and to transparent; 02
		// and 03 go from white to the colour and stay opaque; 01_B darkens by 0.4 of its lifetime.
		ParticleSystem explosionCircleParticles = explosionParticles.transform.Find("01").GetComponent<ParticleSystem>();
		cm = explosionCircleParticles.colorOverLifetime;
		gradient = new Gradient();
		gradient.SetKeys(
			new GradientColorKey[] { new GradientColorKey(color, 0.0f), new GradientColorKey(color*0.5f, 0.8f) },
			new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) }
		);
		cm.color = gradient;
		explosionCircleParticles = explosionParticles.transform.Find("02").GetComponent<ParticleSystem>();
		cm = explosionCircleParticles.colorOverLifetime;
		gradient = new Gradient();
		gradient.SetKeys(
			new GradientColorKey[] { new GradientColorKey(Color.white, 0.0f), new GradientColorKey(color, 0.8f) },
			new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(1.0f, 1.0f) }
		);
		cm.color = gradient;
		explosionCircleParticles = explosionParticles.transform.Find("03").GetComponent<ParticleSystem>();
		cm = explosionCircleParticles.colorOverLifetime;
		gradient = new Gradient();
		gradient.SetKeys(
			new GradientColorKey[] { new GradientColorKey(Color.white, 0.0f), new GradientColorKey(color, 0.8f) },
			new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(1.0f, 1.0f) }
		);
		cm.color = gradient;
		explosionCircleParticles = explosionParticles.transform.Find("04").GetComponent<ParticleSystem>();
		cm = explosionCircleParticles.colorOverLifetime;
		gradient = new Gradient();
		gradient.SetKeys(
			new GradientColorKey[] { new GradientColorKey(color, 0.0f), new GradientColorKey(color*0.5f, 0.8f) },
			new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) }
		);
		cm.color = gradient;
		explosionCircleParticles = explosionParticles.transform.Find("01_B").GetComponent<ParticleSystem>();
		cm = explosionCircleParticles.colorOverLifetime;
		gradient = new Gradient();
		gradient.SetKeys(
			new GradientColorKey[] { new GradientColorKey(color, 0.0075f), new GradientColorKey(color*0.5f, 0.4f) },
			new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) }
		);
		cm.color = gradient;
		float h, s, v;
		Color.RGBToHSV(color, out h, out s, out v);
		// Keeps hue and saturation but forces value to 1, so a dark red (0.5, 0, 0) becomes (1, 0,
		// 0).
		color = Color.HSVToRGB(h, s, 1.0f);
		Color old = backgrounds[2].transform.Find("Threshold").GetComponent<MeshRenderer>().material.color;
		backgrounds[2].transform.Find("Threshold").GetComponent<MeshRenderer>().material.color = new Color(color.r, color.g, color.b, old.a);
		old = backgrounds[3].transform.Find("Threshold").GetComponent<MeshRenderer>().material.color;
		backgrounds[3].transform.Find("Threshold").GetComponent<MeshRenderer>().material.color = new Color(color.r, color.g, color.b, old.a);
		old = backgrounds[2].transform.Find("Frame").GetComponent<MeshRenderer>().material.color;
		backgrounds[2].transform.Find("Frame").GetComponent<MeshRenderer>().material.color = new Color(color.r, color.g, color.b, old.a);
		// The plate on backgrounds[3] gets the ball colour when myColorRight is set, and the plate
		// on backgrounds[1] otherwise; the other plate gets colorLevels[theOtherColorIndex],
		// brightened the same way.
		if (myColorRight) {
			Color otherColor = colorLevels[theOtherColorIndex];
			Color.RGBToHSV(otherColor, out h, out s, out v);
			otherColor = Color.HSVToRGB(h, s, 1.0f);
			old = backgrounds[1].transform.Find("Plate").GetComponent<Renderer>().material.GetColor("_TintColor");
			backgrounds[1].transform.Find("Plate").GetComponent<Renderer>().material.SetColor("_TintColor", new Color(otherColor.r, otherColor.g, otherColor.b, old.a));
			old = backgrounds[3].transform.Find("Plate").GetComponent<Renderer>().material.GetColor("_TintColor");
			backgrounds[3].transform.Find("Plate").GetComponent<Renderer>().material.SetColor("_TintColor", new Color(color.r, color.g, color.b, old.a));
		} else {
			Color otherColor = colorLevels[theOtherColorIndex];
			Color.RGBToHSV(otherColor, out h, out s, out v);
			otherColor = Color.HSVToRGB(h, s, 1.0f);
			old = backgrounds[1].transform.Find("Plate").GetComponent<Renderer>().material.GetColor("_TintColor");
			backgrounds[1].transform.Find("Plate").GetComponent<Renderer>().material.SetColor("_TintColor", new Color(color.r, color.g, color.b, old.a));
			old = backgrounds[3].transform.Find("Plate").GetComponent<Renderer>().material.GetColor("_TintColor");
			backgrounds[3].transform.Find("Plate").GetComponent<Renderer>().material.SetColor("_TintColor", new Color(otherColor.r, otherColor.g, otherColor.b, old.a));
		}
	}
	
	/// <summary>
	/// Returns how many of timeScaleLevels the current time scale has reached, assuming the levels
	/// ascend. With levels 1.1, 1.2 and 1.3, a scale of 1.25 gives 2, a scale of 1.3 or more gives
	/// 3, and below 1.1 gives 0. colorLevels therefore needs one more entry than timeScaleLevels,
	/// and updateTimeScale picks the same index.
	/// </summary>
	private int getMyColorIndex() {
		if (Time.timeScale >= timeScaleLevels[timeScaleLevels.Length-1]) {
			return timeScaleLevels.Length;
		} else if (Time.timeScale >= timeScaleLevels[0]) {
			for (int i = timeScaleLevels.Length-2; i >= 0; i--) {
				if (Time.timeScale >= timeScaleLevels[i]) {
					return i+1;
				}
			}
		}
		return 0;
	}
	
	// Update is called once per frame
	void Update () {		
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Application.Quit();
		}
		// The span between last frame's x and this frame's x lets a press count as on the centre
		// line when the ball crossed it between frames, even if it is no longer within
		// growCloseEnough.
		float minX, maxX;
		if (lastX < transform.localPosition.x) {
			minX = lastX;
			maxX = transform.localPosition.x;
		} else {
			maxX = lastX;
			minX = transform.localPosition.x;
		}
		// Presses are ignored while the panel is shown.
		if (!panel.gameObject.activeInHierarchy) {
			if (Input.GetKeyDown(KeyCode.Space) || (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began)) {
				// Growth needs the ball to have risen at least period*noGrowthPeriodFactor since
				// the last growth and to be at or across the wave's centre x.
				if (transform.localPosition.y-lastGrowthSpot >= wave.period*wave.noGrowthPeriodFactor && (Mathf.Abs(transform.localPosition.x-wave.transform.localPosition.x) <= wave.growCloseEnough || (minX <= wave.transform.localPosition.x && maxX >= wave.transform.localPosition.x))) {
					StartCoroutine(wave.easeAmplitude(wave.growthTime, wave.amplitude, wave.amplitude*wave.growScalingFactor+wave.growFlatFactor));
					lastGrowthSpot = transform.localPosition.y;
					comboPlusOne();
					scorer.spaceHit();
				} else if (Mathf.Abs(wave.threshold-wave.amplitude) > wave.skipCloseEnough
							|| Mathf.Abs(Mathf.Abs(transform.localPosition.x-wave.transform.localPosition.x)-wave.threshold) > wave.skipCloseEnough) {
					// A wrong press is only punished when it could not also be a skip, since the
					// same touch is read again as a skip attempt below; the amplitude then eases
					// down by slowDownFactor and the combo ends.
					StartCoroutine(wave.easeAmplitude(wave.slowDownTime, wave.amplitude, wave.amplitude*wave.slowDownFactor));
					breakCombo();				
				}
			}
		}
		lastX = transform.localPosition.x;
		if (combo > 0) {
			// Letting more than 0.7 of a wave period pass without a growth breaks a running combo.
			if (transform.localPosition.y-lastGrowthSpot > 0.7f*wave.period) {
				StartCoroutine(wave.easeAmplitude(wave.slowDownTime, wave.amplitude, wave.amplitude*wave.slowDownFactor));
				breakCombo();				
			}
		}
		if (!panel.gameObject.activeInHierarchy) {
			if (Input.GetKeyDown(KeyCode.Z) || (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began)) {
				// A skip needs the amplitude within skipCloseEnough of the threshold, and the
				// ball's distance from the centre within skipCloseEnough of the threshold too.
				if (Mathf.Abs(wave.threshold-wave.amplitude) <= wave.skipCloseEnough) {
					if (Mathf.Abs(Mathf.Abs(transform.localPosition.x-wave.transform.localPosition.x)-wave.threshold) <= wave.skipCloseEnough) {
						// The flag passed to the scorer is true when the side flag matches the
						// ball being on the positive-x side, or when the current colour level
						// equals the other plate's colour index.
						scorer.zHit(myColorRight == transform.localPosition.x > wave.transform.localPosition.x || getMyColorIndex() == theOtherColorIndex);
						wave.skip(transform.localPosition.x > wave.transform.localPosition.x);
						resetSideColors();
						comboPlusOne();
						// After the shuffle only the tile now at index 2 gets its frame turned
						// back on.
						foreach (MeshRenderer background in backgrounds) {
							background.transform.Find("Frame").gameObject.SetActive(false);
						}
						// The tiles are rotated by one so the array order follows the skip: the
						// tile at one end moves 30 units in x and is placed at the other end. The
						// fixed index 4 ties this to exactly five tiles.
						if (transform.localPosition.x > wave.transform.localPosition.x) {
							MeshRenderer temp = backgrounds[4];
							for (int i = backgrounds.Length-1; i > 0; i--) {
								backgrounds[i] = backgrounds[i-1];
							}
							Vector3 tempPos = temp.transform.localPosition;
							tempPos.x -= 30;
							temp.transform.localPosition = tempPos;
							backgrounds[0] = temp;
						} else {
							MeshRenderer temp = backgrounds[0];
							for (int i = 0; i < backgrounds.Length-1; i++) {
								backgrounds[i] = backgrounds[i+1];
							}
							Vector3 tempPos = temp.transform.localPosition;
							tempPos.x += 30;
							temp.transform.localPosition = tempPos;
							backgrounds[4] = temp;
						}
						backgrounds[2].transform.Find("Frame").gameObject.SetActive(true);
					} else if (Input.touchCount <= 0 || Input.touches[0].phase != TouchPhase.Began) {
						StartCoroutine(wave.easeAmplitude(wave.slowDownTime, wave.amplitude, wave.amplitude*wave.slowDownFactor));
						breakCombo();
					}
				} else if (Input.touchCount <= 0 || Input.touches[0].phase != TouchPhase.Began) {
					StartCoroutine(wave.easeAmplitude(wave.slowDownTime, wave.amplitude, wave.amplitude*wave.slowDownFactor));
					breakCombo();
				}
			}
		}
		float from = 0.5f, to = 1.0f;
		// Amplitude over threshold maps the frame depth from 0.5 at zero amplitude to 1 at the
		// threshold, before scaling by 0.1.
		float scaleZ = ((to-from)*(wave.amplitude/wave.threshold))+from; // map to range
		from = 0.0f; to = 1.0f;
		float scaleAlpha = ((to-from)*(wave.amplitude/wave.threshold))+from; // map to range
		Vector3 tempScale;
		tempScale = backgrounds[2].transform.Find("Frame").localScale;
		tempScale.z = scaleZ*0.1f;
		backgrounds[2].transform.Find("Frame").localScale = tempScale;
		Color tempColor = backgrounds[2].transform.Find("Frame").GetComponent<MeshRenderer>().material.color;
		// The frame alpha pulses between 0.75 and 1 once per second of scaled time.
		tempColor.a = Mathf.Sin(Time.time*2.0f*Mathf.PI)*0.125f + 0.875f;
		backgrounds[2].transform.Find("Frame").GetComponent<MeshRenderer>().material.color = tempColor;
	}
	
	/// <summary>
	/// Turns emission on or off for a particle system and all its child systems; a child that
	/// switches from off to on emits one particle at once. GetComponentsInChildren also returns the
	/// root, which was enabled just above, so the root gets no extra particle.
	/// </summary>
	private void setEmission(ParticleSystem particles, bool enabled) {
		ParticleSystem.EmissionModule emission = particles.emission;
		emission.enabled = enabled;
		ParticleSystem[] childrenParticles = particles.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem child in childrenParticles) {
			ParticleSystem.EmissionModule childEmission = child.emission;
			if (!childEmission.enabled && enabled) {
				child.Emit(1);
			}
			childEmission.enabled = enabled;
		}
	}
	
	void FixedUpdate () {
		// The ball climbs at wave.speed per second of fixed time and takes its x from the wave at
		// that height; the tiles and camera then follow it.
		verticalPosition += wave.speed*Time.fixedDeltaTime;
		Vector3 pos;
		pos = transform.localPosition;
		pos.y = verticalPosition;
		pos.x = wave.getX(verticalPosition);
		transform.localPosition = pos;
		for (int i = 0; i < backgrounds.Length; i++) {
			pos = backgrounds[i].transform.localPosition;
			pos.y = transform.localPosition.y;
			backgrounds[i].transform.localPosition = pos;
			Vector2 textureOffset = backgrounds[i].material.mainTextureOffset;
			// Tile textures scroll at a tenth of the wave speed.
			textureOffset.x -= wave.speed*Time.fixedDeltaTime/10.0f;
			backgrounds[i].material.mainTextureOffset = textureOffset;
		}
		// pos still holds the last tile's position, whose y was just set to the ball's y.
		Camera.main.transform.localPosition = new Vector3(transform.localPosition.x, pos.y, -10);
		float from = 0.2f, to = 0.8f;
		// Tail size maps amplitude/threshold from 0.2 to 0.8, so at half the threshold it is 0.5.
		tailParticles.startSize = ((to-from)*(wave.amplitude/wave.threshold))+from; // map to range
		from = 0.0f; to = 0.5f;
		// alpha runs from 0 to 0.5 over the same ratio, and thresholds get 0.5+alpha. The plate
		// alpha below stays 0 until the ratio reaches 0.5 and hits 1 at the threshold; a ratio of
		// 0.75 gives alpha 0.375 and plate alpha 0.5.
		float alpha = ((to-from)*(wave.amplitude/wave.threshold))+from; // map to range
		foreach (MeshRenderer background in backgrounds) {
			background.transform.Find("Threshold").GetComponent<MeshRenderer>().material.color = new Color(1, 1, 1, 0.5f+alpha);
		}
		// Only the two tiles beside the centre show plates.
		backgrounds[0].transform.Find("Plate").gameObject.SetActive(false);
		backgrounds[2].transform.Find("Plate").gameObject.SetActive(false);
		backgrounds[4].transform.Find("Plate").gameObject.SetActive(false);
		backgrounds[1].transform.Find("Plate").gameObject.SetActive(true);
		backgrounds[3].transform.Find("Plate").gameObject.SetActive(true);
		if (alpha < 0.25f) {
			alpha = 0.0f;
		} else {
			alpha -= 0.25f;
			alpha *= 4.0f;
		}
		Color oldColor = backgrounds[1].transform.Find("Plate").GetComponent<Renderer>().material.GetColor("_TintColor");
		backgrounds[1].transform.Find("Plate").GetComponent<Renderer>().material.SetColor("_TintColor", new Color(oldColor.r, oldColor.g, oldColor.b, alpha));
		oldColor = backgrounds[3].transform.Find("Plate").GetComponent<Renderer>().material.GetColor("_TintColor");
		backgrounds[3].transform.Find("Plate").GetComponent<Renderer>().material.SetColor("_TintColor", new Color(oldColor.r, oldColor.g, oldColor.b, alpha));
		setEmission(backgrounds[0].transform.Find("Threshold").Find("Particles").GetComponent<ParticleSystem>(), false);
		setEmission(backgrounds[1].transform.Find("Threshold").Find("Particles").GetComponent<ParticleSystem>(), false);
		// Threshold particles emit only on tiles 2 and 3, and only once the amplitude is within
		// frameActiveFactor of the threshold.
		setEmission(backgrounds[2].transform.Find("Threshold").Find("Particles").GetComponent<ParticleSystem>(), wave.amplitude >= wave.threshold-wave.frameActiveFactor);
		setEmission(backgrounds[3].transform.Find("Threshold").Find("Particles").GetComponent<ParticleSystem>(), wave.amplitude >= wave.threshold-wave.frameActiveFactor);
		setEmission(backgrounds[4].transform.Find("Threshold").Find("Particles").GetComponent<ParticleSystem>(), false);
		// Near the threshold the ball particles pulse in scale between 1.5 and 2.5, counted in
		// frames from when the pulse began.
		if (wave.amplitude >= wave.threshold-wave.pulsatingBallFactor) {
			if (pulsatingBallStart == -1) {
				pulsatingBallStart = Time.frameCount;
			}
			float s = Mathf.Sin((Time.frameCount-pulsatingBallStart)*0.1f)*0.5f + 2.0f;
			ballParticles.transform.localScale = new Vector3(s, s, s);
		} else {
			pulsatingBallStart = -1;
		}
		// updateTimeScale repaints threshold colours through setBallColor, so the frameActiveColor
		// override has to come after it to take effect.
		updateTimeScale();
		if (wave.amplitude >= wave.threshold-wave.frameActiveFactor) {
			backgrounds[2].transform.Find("Threshold").GetComponent<MeshRenderer>().material.color = frameActiveColor;
			backgrounds[3].transform.Find("Threshold").GetComponent<MeshRenderer>().material.color = frameActiveColor;
		}
		// Music volumes follow mainVolume, which easeVolume animates.
		GetComponents<AudioSource>()[2].volume = mainVolume*0.5f;
		GetComponents<AudioSource>()[3].volume = mainVolume;
		GetComponents<AudioSource>()[4].volume = mainVolume;
	}
	
	/// <summary>
	/// A hit hides the quit button unless the screen is being touched, plays the hit sound, and
	/// swells the music toward 0.25 above the current volume.
	/// </summary>
	private void comboPlusOne() {
		if (Input.touchCount == 0) {
			quitButton.gameObject.SetActive(false);
		}
		combo++;
		soundHit.Play();
		StartCoroutine(easeVolume(2.0f, mainVolume+0.25f));
	}
	
	/// <summary>
	/// Setting combo to 0 also makes any running easeVolume zero the volume on its next step.
	/// </summary>
	private void breakCombo() {
		quitButton.gameObject.SetActive(true);
		combo = 0;
		soundMiss.Play();
		resetSideColors();
		explosionParticles.Play();
		StartCoroutine(cameraShake(wave.cameraShakeTime));
		scorer.missed();
	}
	
	/// <summary>
	/// Volume rises and falls as a half sine, peaking at `to` halfway through; with time 2 the peak
	/// comes after 1 second of fixed time. It stops early and zeroes the volume once the combo is
	/// broken.
	/// </summary>
	IEnumerator easeVolume(float time, float to) {
		float currentTime = time;
		while (currentTime > 0) {
			if (combo == 0) {
				mainVolume = 0.0f;
				yield break;
			}
			float val = 1.0f-currentTime/time;
			mainVolume = Mathf.Sin(val*Mathf.PI)*to;
			currentTime -= Time.fixedDeltaTime;
			yield return new WaitForFixedUpdate();
		}
	}
	
	/// <summary>
	/// Lerps linearly from start to end over time seconds of fixed steps; setBallColor reads the
	/// result on each later step.
	/// </summary>
	IEnumerator easeBallColor(float time, Color start, Color end) {
		float currentTime = time;
		while (currentTime > 0) {
			ballColor = Color.Lerp(start, end, 1.0f-currentTime/time);
			currentTime -= Time.fixedDeltaTime;
			yield return new WaitForFixedUpdate();
		}
	}

	IEnumerator cameraShake(float time) {
		float currentTime = time;
		float cameraStartX = Camera.main.transform.localPosition.x;
		while (currentTime > 0) {
			Vector3 pos = Camera.main.transform.localPosition;
			// The offset is sin(1 - 40*currentTime/time)*0.3, so the camera swings up to 0.3 units
			// either side of where it started.
			pos.x = cameraStartX + Mathf.Sin(1.0f-currentTime/time*40.0f)*0.3f;
			Camera.main.transform.localPosition = pos;
			currentTime -= Time.fixedDeltaTime;
			yield return new WaitForFixedUpdate();
		}
	}

	private void updateTimeScale() {
		// Each combo step multiplies game speed by 1.01, so a combo of 10 gives about 1.105. The
		// colour target follows the same level rule as getMyColorIndex, and a new ease starts from
		// the current colour every fixed step.
		Time.timeScale = Mathf.Pow(1.01f, combo);
		if (Time.timeScale >= timeScaleLevels[timeScaleLevels.Length-1]) {
			StartCoroutine(easeBallColor(wave.colorChangeTime, ballColor, colorLevels[timeScaleLevels.Length]));
		} else if (Time.timeScale >= timeScaleLevels[0]) {
			for (int i = timeScaleLevels.Length-2; i >= 0; i--) {
				if (Time.timeScale >= timeScaleLevels[i]) {
					StartCoroutine(easeBallColor(wave.colorChangeTime, ballColor, colorLevels[i+1]));
					break;
				}
			}
		} else {
			StartCoroutine(easeBallColor(wave.colorChangeTime, ballColor, colorLevels[0]));
		}
		setBallColor(ballColor);
	}
	
	/// <summary>
	/// Only asks the scorer to check for high scores.
	/// </summary>
	public void QuitToMenu() {
		scorer.checkForHighscores();
	}
}
