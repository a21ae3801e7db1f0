/*
 * Animates a plate's vertical scale between 0 and 1 after a scheduled delay. Update waits for the
 * start time, then lerps over about a tenth of a second, and shifts z so shown plates sit in front
 * at -0.01 and hidden ones behind at 0.01.
 */
using UnityEngine;

public class Plate : MonoBehaviour 
{
	/// <summary>
	/// Holds the scheduled start time until the animation begins, then is reused as the 0 to 1 lerp
	/// progress.
	/// </summary>
	protected float scaleStart = 0.0f;
	protected bool shouldScale = false;
	protected bool scaling = false;
	
	protected Vector3 beginScale;
	protected bool scaleUp = false;
	protected Vector3 destScale;
	
	protected float showSpeed = 10.0f;
	
	public void makeSize(float s)
	{
		// Only the y scale varies; x and z stay at 1.
		transform.localScale = new Vector3(1, s, 1);
	}
	
	public void setZ(float z)
	{
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, z);
	}
	
	
	public void scheduledShow(float time)
	{
		shouldScale = true;
		scaleStart = Time.time + time;
		scaleUp = true;
		
		setZ(-0.01f);
	}
	
	public void ShowNow()
	{
		scaleUp = false;
		scaling = false;
		shouldScale = false;
		
		makeSize(1.0f);
		setZ(-0.01f);
	}
	
	public void scheduledHide(float time)
	{
	shouldScale = true;
	scaleStart = Time.time + time;
	scaleUp = false;
	}
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(shouldScale && (Time.time - scaleStart) > 0)
		{
			shouldScale = false;
			scaling = true;
			scaleStart = 0.0f;
			beginScale = transform.localScale;
			
			if(scaleUp) destScale = new Vector3(1, 1, 1);
			else
				destScale = new Vector3(1, 0, 1);
		}
		
		//	scaling
		if(scaling && scaleStart < 1.0f)
		{
			// At showSpeed 10, progress reaches 1 after about 0.1 seconds of frames.
			scaleStart += Time.deltaTime * showSpeed;
			
			transform.localScale = Vector3.Lerp(beginScale, destScale, scaleStart);
			
			if(scaleStart >= 1.0f)
			{
				scaling = false;
				
				if(!scaleUp) setZ(0.01f);
				else
					setZ(-0.01f);
			}
		}
	}
}
