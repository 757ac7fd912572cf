/*
 * Draws a sine wave with a LineRenderer: each physics step the amplitude decays, is clamped to
 * minAmplitude, and 1000 points are recomputed from getX. skip shifts the wave sideways by twice
 * the threshold, mirrors it, and eases the amplitude toward a slowed value.
 */
using UnityEngine;
using System.Collections;

public class Wave : MonoBehaviour {
	public float minAmplitude;
	public float period;
	public float growFlatFactor;
	public float growScalingFactor;
	public float growthTime;
	public float amplitudeFadeAwayFlatFactor;
	public float amplitudeFadeAwayScalingFactor;
	public float threshold, amplitude;
	public float slowDownFactor, slowDownTime;
	public float speed;
	public float growCloseEnough;
	public float skipCloseEnough;
	public float noGrowthPeriodFactor;
	public int comboStart;
	public float fadeInTime, fadeOutTime;
	public float musicMaxVolume;
	public float frameActiveFactor;
	public float pulsatingBallFactor;
	public float colorChangeTime;
	public float cameraShakeTime;
	private float invertedFactor = 1f;
	private int easeCount;
	private LineRenderer lineRenderer;

	void Start () {
		lineRenderer = GetComponent<LineRenderer>();
	}

	private void updateLineRenderer(){
		const int size = 1000;
		Vector3[] wavePositions = new Vector3[size];
		for(int i = 0; i < wavePositions.Length; i++){
			// Points are 0.03 apart along y, covering 0 to 29.97, with z left at 0.
			wavePositions[i] = new Vector3(getX(i * 0.03f), i * 0.03f);
		}
		lineRenderer.numPositions = wavePositions.Length;
		lineRenderer.SetPositions(wavePositions);
	}

	public void skip(bool right){
		Vector3 temp = transform.localPosition;
		if(right){
			temp.x += threshold * 2f;
		}else{
			temp.x -= threshold * 2f;
		}
		transform.localPosition = temp;
		invertedFactor *= -1f;
		StartCoroutine(easeAmplitude(slowDownTime, amplitude, amplitude * slowDownFactor));
	}

	public IEnumerator easeAmplitude(float time, float start, float end){
		// A newer ease takes over, and this one stops.
		int ease = ++easeCount;
		float currentTime = time;
		while(currentTime > 0f && ease == easeCount){
			// Linear interpolation: with time 1, start 2 and end 1, the first step sets 2 and
			// after a 0.02 step 1.98.
			amplitude = (end - start) * (1f - currentTime / time) + start;
			// Reaching threshold caps the amplitude and ends the ease early.
			if(amplitude > threshold){
				amplitude = threshold;
				yield break;
			}
			currentTime -= Time.fixedDeltaTime;
			yield return new WaitForFixedUpdate();
		}
	}

	void FixedUpdate () {
		amplitude -= amplitudeFadeAwayFlatFactor;
		amplitude *= amplitudeFadeAwayScalingFactor;
		if(amplitude < minAmplitude){
			amplitude = minAmplitude;
		}
		updateLineRenderer();
	}

	public float getX(float y){
		// A quarter period in y gives the peak: x is the position plus amplitude, or minus it once
		// inverted.
		return invertedFactor * Mathf.Sin(y * 2f * Mathf.PI / period) * amplitude + transform.localPosition.x;
	}
}
