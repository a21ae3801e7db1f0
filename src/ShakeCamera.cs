/*
 * Shakes the object by easing its position through random points near where it stood and then back
 * to the start. playShake builds the points within shakeRadius, ending with the start position,
 * and starts the timer. Each Update calls handleShaking, which moves to the next point after every
 * timeout and stops after the last point.
 */
using UnityEngine;

public class ShakeCamera : MonoBehaviour {
	
	protected bool shaking = false;
	protected float shakeStart;
	protected float shakeTimeout = 0.1f;
	
	protected Vector3[] shakePoints;
	protected int nextShakeIndex = 0;
	
	protected float shakeBaseT = 0.1f;
	protected float shakeRandom = 0.05f;
	protected int shakePointsNumber = 6;
	protected float shakeRadius = 0.5f;
	protected float shakeSpeed = 10.0f;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		handleShaking();
	}
	
	public void playShake() {
		shaking = true;
		shakeStart = Time.time;
		nextShakeIndex = 0;
		shakePoints = new Vector3[shakePointsNumber];
		for(int i = 0; i < shakePoints.Length - 1; i ++) {
			shakePoints[i] = (Vector3)(Random.insideUnitCircle * shakeRadius) + transform.position;
		}
		shakePoints[shakePoints.Length - 1] = transform.position;
	}
	
	// Shake camera
	protected void handleShaking() {
		if(shaking) {
			if(Time.time - shakeStart >= shakeTimeout) {
				if(nextShakeIndex < shakePoints.Length - 1) {
					nextShakeIndex ++;
					shakeStart = Time.time;
					shakeTimeout = shakeBaseT + shakeRandom * Random.value;
				}else
					shaking = false;
			}
			// Each frame covers a fraction Time.deltaTime times shakeSpeed of the remaining gap,
			// for example 0.016 × 10 = 0.16, so a point may not be reached before the next one is
			// chosen.
			transform.position = Vector3.Lerp(transform.position, shakePoints[nextShakeIndex], Time.deltaTime * shakeSpeed);
		}
	}
}
