/*
 * Maps the left mouse button to directions by screen region. Left and right depend on which half
 * of the screen width the pointer is in and count only below the top fifth of the screen; up and
 * down depend on which half of the height it is in. Press checks read the click frame and hold
 * checks the held button.
 */
using UnityEngine;

public class MouseInputHandler : InputHandler
{
    protected float halfW;
    protected float halfH;
	
	protected float topPart;

    // Use this for initialization
    private void Start()
    {
        // Cached once in Start, so a later change of screen size leaves the regions unchanged. At
        // 1920x1080, halfW is 960, halfH is 540 and topPart is 864; mouse y counts from the
        // bottom, so a click at y 900 falls in the excluded top band.
        halfW = Screen.width / 2f;
        halfH = Screen.height / 2f;
		
		topPart = Screen.height/5f*4f;
    }
	
	
    public override bool leftPressed()
    {
        if (Input.GetMouseButtonDown(0)) {
			
            if (Input.mousePosition.x < halfW)
			{
				if(Input.mousePosition.y < topPart){						
                	return true;
				}
			}
        }
        return false;
    }

    public override bool leftHold()
    {
        if (Input.GetMouseButton(0)) {
            if (Input.mousePosition.x < halfW) {
				if(Input.mousePosition.y < topPart){
                	return true;
				}
            }
        }
        return false;
    }

    public override bool rightPressed()
    {
        if (Input.GetMouseButtonDown(0)) {
            if (Input.mousePosition.x >= halfW) {
				if(Input.mousePosition.y < topPart){
					return  true;
				}
            }
        }
        return false;
    }

   	public override bool upPressed()
    {
        if (Input.GetMouseButtonDown(0)) {
            if (Input.mousePosition.y >= halfH) {
                return  true;
            }
        }
        return false;
    }
	
    public override bool downPressed()
    {
        if (Input.GetMouseButtonDown(0)) {
            if (Input.mousePosition.y <=halfH) {
                return  true;
            }
        }
        return false;
    }
    
   
    public override bool rightHold()
    {
        if (Input.GetMouseButton(0)) {
            if (Input.mousePosition.x >= halfW) {
				if(Input.mousePosition.y < topPart){
                	return  true;
				}
            }
        }
        return false;
    }
}
