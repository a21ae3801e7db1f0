using UnityEngine;

public class RotationgObject : MonoBehaviour {
	public float currentSpeed;
	public float rotateSpeed = 720.0f;
	public bool rotating = true;

	/// <summary>
	/// Sets degrees per second as a multiple of rotateSpeed; fact 0.5 gives 360.
	/// </summary>
	public void setInitSpeed(float fact) {
		currentSpeed = rotateSpeed * fact;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(rotating)
			transform.Rotate(0.0f, 0.0f, currentSpeed * Time.deltaTime);
	}
}
