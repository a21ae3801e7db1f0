/*
 * Shop info panel that shows a star count and a score, centres the star group, and animates its
 * scale toward 1.2 when focused and 0.7 when not. setData must run before handleUnlock, because it
 * stores the shop screen and item that handleUnlock forwards to.
 */
using UnityEngine;

public class ItemDataUI : MonoBehaviour
{
	public SpriteText starsValue;
	public PackedSprite star;
	public Transform starsObject;
	public SpriteText scoreLabel;
	
	protected float xmarg=0.05f;
	
	protected bool focused;
	
	protected Vector3 destScale;
	protected Vector3 startScale;
	
	protected Vector3 focusedScale=new Vector3(1.2f,1.2f,1.0f);
	
	protected Vector3 unfocusedScale=new Vector3(0.7f,0.7f,1.0f);
	
	protected float timeFocus=1.0f;
	
	protected ShopScreen shopScreen;
	protected ShopItem item;
	
	protected void positionStars()
	{
		// Width of the star icon, the number text and the margin together; moving the group left
		// by half of it centres the group on the panel.
		float width=(star.width+starsValue.TotalWidth+xmarg);
		
		starsObject.localPosition=new Vector3(-width/2f,starsObject.localPosition.y,starsObject.localPosition.z);
	}
	
	public void setData(int stars,int score,ShopScreen shc,ShopItem surf)
	{
		shopScreen=shc;
		item=surf;
		starsValue.Text=string.Empty+stars;
		scoreLabel.Text=string.Empty+score;
		positionStars();
		
		transform.localScale=unfocusedScale;
	}
	
	public void hide()
	{
		UIPanel p=GetComponent<UIPanel>();
		p.Dismiss();
	}
	
	public void handleUnlock()
	{
		shopScreen.handleUnlock(item);
	}
	
	protected void handleScale()
	{
		if(timeFocus<1.0f)
		{
			// At four units per second the lerp ends in about 0.25 s. timeFocus starts at 1, so
			// nothing animates until setFocus resets it to 0.
			timeFocus+=Time.deltaTime*4.0f;
			
			transform.localScale=Vector3.Lerp(startScale,destScale,timeFocus);
		}
	}
	
	public void setFocus(bool foc)
	{
		if(focused!=foc)
		{
			focused=foc;
			timeFocus=0f;
			startScale=transform.localScale;
			if(focused)
			{
				destScale=focusedScale;
			}
			else
			{
				destScale=unfocusedScale;
			}
		}
	}
	
	void Update()
	{
		handleScale();
	}
	
	void Start()
	{
	}
}
