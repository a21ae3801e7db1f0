using UnityEngine;

/// <summary>
/// Moves back and forth between the local positions of two transforms. time runs from 0 to 1 on
/// each leg, so a leg lasts 1/moveSpeed seconds.
/// </summary>
public class MovingObject : MonoBehaviour {

	public Transform firstTransform;
	public Transform secondTransform;
	public float moveSpeed;

	public bool goUp;
	public bool moving;

	protected float time;
	protected Transform stTr;
	protected Transform destTr;

	// Use this for initialization
	void Awake () {
		// The first leg runs from first to second, which is the goUp leg.
		goUp = true;
		stTr = firstTransform;
		destTr = secondTransform;
	}
	
	// Update is called once per frame
	void Update () {
		if(moving) {
			time += Time.deltaTime * moveSpeed;
			if(time >= 1.0f) {
				// Flipping goUp swaps start and destination, so the next leg runs back.
				goUp = !goUp;
				if(goUp) {
					stTr = firstTransform;
					destTr = secondTransform;
				} else {
					destTr = firstTransform;
					stTr = secondTransform;
				}
				time = 0.0f;
			}
			transform.localPosition = Vector3.Lerp(stTr.localPosition, destTr.localPosition, time);
		}
	}
}
