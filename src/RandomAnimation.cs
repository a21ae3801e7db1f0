/*
 * At random intervals of timeBase to timeBase plus timeDiff seconds, plays animation animIndex on
 * a randomly chosen sprite, activating the sprite first if it is inactive.
 */
using UnityEngine;

public class RandomAnimation : MonoBehaviour
{
	public PackedSprite[] sprites;
	
	public int animIndex = 0;
	
	public float timeBase = 1;
	public float timeDiff = 1;
	
	protected float currentTimeout = 0.0f;
	protected float lastTime = 0.0f;
	
	protected int lastInd = -1;
	
	public bool visible = true;
	public bool hideOnStart = true;
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	protected void setTimeout()
	{
		currentTimeout = timeBase + Random.value * timeDiff;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(visible && (Time.time - lastTime) >= currentTimeout)
		{
			lastTime = Time.time;
		
		
			setTimeout();
			
			int ind = Random.Range(0, sprites.Length);
			
			// A repeat of the previous pick moves to the next index, wrapping to 0, so two picks
			// in a row differ when there are at least two sprites.
			if(ind == lastInd) ind = (ind + 1) % sprites.Length;
				
			lastInd = ind;
			
			if(!sprites[ind].gameObject.activeInHierarchy)
			{
				sprites[ind].gameObject.SetActive(true);
			}
			
			sprites[ind].PlayAnim(animIndex);
		}		
	}
}
