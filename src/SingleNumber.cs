/*
 * Draws a digit as two plates. show sets the top plate to full size and grows the bottom plate
 * from zero after 0.1 seconds, while hide collapses the top plate at once and the bottom after 0.2
 * seconds.
 */
using UnityEngine;

public class SingleNumber : MonoBehaviour 
{
	public Plate topPlate;
	public Plate bottomPlate;
	
	private float delta = 0.01f;
	
	public void show()
	{
		topPlate.makeSize(1);
		topPlate.setZ(0);
		bottomPlate.setZ(0);
		bottomPlate.makeSize(0);
		
		bottomPlate.scheduledShow(0.1f);
	}
	
	public void ShowNow()
	{
		topPlate.ShowNow();
		bottomPlate.ShowNow();
	}
	
	public void setVisible(bool flag)
	{
		// Hidden plates go behind at +delta and visible ones in front at -delta.
		if(!flag)
		{
			topPlate.makeSize(0.0f);
			bottomPlate.makeSize(0.0f);
		
			topPlate.setZ(delta);
			bottomPlate.setZ(delta);
		}
		else
		{
			topPlate.makeSize(1.0f);
			bottomPlate.makeSize(1.0f);
		
			topPlate.setZ(-delta);
			bottomPlate.setZ(-delta);
		}
	}
	
	public void hide()
	{
		topPlate.scheduledHide(0.0f);
		topPlate.setZ(-delta);
		bottomPlate.setZ(0.0f);
		bottomPlate.scheduledHide(0.2f);
	}
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
