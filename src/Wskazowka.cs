/*
 * Controls one clock hand that kills players it touches. Before a round the hand wobbles ±5
 * degrees around a start quarter drawn from a FastRandom seeded in Initialize, so the same seed
 * gives the same quarters. setNotBlocked starts clockwise rotation at rotateSpeed*speedFactor
 * degrees per second. SetRotation instead applies networked angles. After stop, the hand eases
 * back up to its previous speed; StopRotation freezes it.
 */
using UnityEngine;

public class Wskazowka : MonoBehaviour {
	protected bool rotating = true;
	public float rotateSpeed = 60f;
	protected float speedFactor = 1f;
	protected float maxDiff = 0.035f;
	public Transform cien;
	public Transform wskazowkaModel;
	public Transform bloodPlace;
	protected Vector3 cienVector = new Vector3(0f, -0.08f, 0.4f);
	protected float destRotate;
	protected bool died = false;
	protected float rotateStart;
	protected bool waitingForStart = true;
	protected bool up = true;
	protected float fiberTime = 0.1f;
	protected float fiberBase = 0.1f;
	protected float fiberDel = 0.05f;
	public bool firstToRun;
	private float fact = 1f;
	protected Quaternion minAngle;
	protected Quaternion maxAngle;
	protected float maxAngleDiff = 5f;
	protected float waitSpeed = 6f;
	protected int quarter;
	protected float angleTime;

	private SharpNeat.Utility.FastRandom fastRandom;
	private float lastRotationUpdate;

	private int thisID = -1;

	private float startSpeed;

	/// <summary>
	/// Must run before setWaitForStart or reinit, which draw from fastRandom.
	/// </summary>
	public void Initialize(int id, int seed){
		thisID = id;
		fastRandom = new SharpNeat.Utility.FastRandom(seed);
	}

	public float GetAngle(){
		return transform.localEulerAngles.z;
	}

	public float GetRotateSpeed(){
		return rotateSpeed;
	}

	public float GetSpeedFactor(){
		return speedFactor;
	}

	public void SetRotation(PlayerUpdateMessage msg)
	{
		// A message older than, or as old as, the last applied one is dropped. Id 0 takes angle1
		// and any other id takes angle2.
		if (lastRotationUpdate < msg.time)
		{
			lastRotationUpdate = msg.time; 
			if (thisID == 0)
				transform.localRotation = Quaternion.Euler(new Vector3(0, 0, msg.angle1));
			else
				transform.localRotation = Quaternion.Euler(new Vector3(0, 0, msg.angle2));
			positionCien();
		}
	}

	public void setWaitForStart(){
		waitingForStart = true;
		placeRandomQuarter();
	}
	public int getStartQuarter(){
		return quarter;
	}
	public void placeRandomQuarter(){
		// NextDouble gives 0 to 3, and 1 is remapped to 2, so the quarter is 0, 2 or 3, with 2
		// twice as likely. For example, 3 gives a start angle of 270 degrees.
		quarter = (int)(fastRandom.NextDouble() * 4d);
		if(quarter == 1){
			quarter = 2;
		}
		float ang = quarter*90f;
		transform.rotation = Quaternion.Euler(0f,0f,ang);
		minAngle = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y,
		                            transform.eulerAngles.z-maxAngleDiff);
		maxAngle = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y,
		                            transform.eulerAngles.z+maxAngleDiff);
		// Each hand gets a random wobble phase and a sweep lasting 1/6 to 1/10 s.
		angleTime = (float)fastRandom.NextDouble();
		waitSpeed = 6f + (float)fastRandom.NextDouble() * 4f;
	}

	public bool isWaiting(){
		return waitingForStart;
	}
	// Use this for initialization
	public void reinit () {
		setWaitForStart();
		// rotateSpeed is zeroed here, and in this class only the ease after stop raises it again.
		rotateSpeed = 0f;
	}
	
	protected void handleRotate(){
		if(waitingForStart){
			angleTime += Time.deltaTime*waitSpeed;
			if(up){
				transform.rotation = Quaternion.Slerp(minAngle,maxAngle,angleTime);
			}
			else{
				transform.rotation = Quaternion.Slerp(maxAngle,minAngle,angleTime);
			}
			if(angleTime >= 1f){
				up = !up;
				angleTime = 0f;
			}
			positionCien();
		}
		else{
			if (died){
				// Lerping by deltaTime closes roughly that fraction of the gap each frame, so
				// speed returns gradually and never in a fixed time.
				rotateSpeed = Mathf.Lerp(rotateSpeed, destRotate,Time.deltaTime);
			}
			if(rotating){
				transform.Rotate(0f, 0f, -Time.deltaTime*rotateSpeed*speedFactor);
				positionCien();
			}
		}
	}

	/// <summary>
	/// Player.handleDie compares this value with its 60 and 120 thresholds.
	/// </summary>
	public float getSpeed(){
		return speedFactor*rotateSpeed;
	}

	protected void positionCien(){
		cien.transform.position = wskazowkaModel.position + cienVector;
	}

	public Vector3 getSladPosition(){
		return bloodPlace.position - new Vector3(0f,0f,0.5f);
	}

	public void SetStartSpeed(float speed){
		startSpeed = speed;
		// speedFactor becomes speed + 0.1.
		setSpeedFactor(0.1f);
	}
	/// <summary>
	/// Sets only startSpeed; speedFactor changes at the next setSpeedFactor call.
	/// </summary>
	public void SetStartSingleSpeed(){
		startSpeed = 0.9f;
	}
	public void setSpeedFactor(float f){
		speedFactor = startSpeed + f;
	}
	void Start(){
		speedFactor = 0.1f;
		rotateStart = Time.time;
	}
	public void stop(){
		destRotate = rotateSpeed;
		rotateSpeed = 0f;
		died = true;
	}

	public void StopRotation()
	{
		died = false;
		rotating = false;
		waitingForStart = false;
	}
	// Update is called once per frame
	void Update () {
		handleRotate();
	}

	public void setNotBlocked(){
		waitingForStart = false;
	}
}
