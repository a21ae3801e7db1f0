/*
 * Base class for a menu screen, holding its panels, its ordered list of focusable buttons and the
 * currently focused button. show brings the panels in, clears focus on all buttons and focuses the
 * first one. GUIController drives navigation through HandleFocusInDirection, HandleSubmitPress and
 * HandleBackPress. Subclasses override these and show or hide to change their behaviour.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GameScreen : MonoBehaviour
{
	public GameObject buttonToFocus;
	public UIPanel[] panels;
	protected bool visible = false;
	public List<FocusedButton> buttons;
	protected FocusedButton currentFocusBtn;
	
	public virtual void show()
	{
		for(int i = 0; i < panels.Length; i++)
		{
			panels[i].BringIn();			
		}
		visible = true;
		for(int i = 0; i < buttons.Count; i++)
		{
			deFocus(i);			
		}
		setFocus(0);	
	}
	
	/// <summary>
	/// Resets focus and marks the screen visible without bringing any panel in.
	/// </summary>
	public void FakeShow()
	{
		for(int i = 0; i < buttons.Count; i++)
		{
			deFocus(i);			
		}
		setFocus(0);
		visible = true;
	}
	
	public void CurrentButtonDown()
	{
		if(currentFocusBtn != null)
		{
			currentFocusBtn.OnPressDown();
		}
	}
	
	public void CurrentButtonUp()
	{
		if(currentFocusBtn != null)
		{
			currentFocusBtn.OnPressUp();
		}
	}
	
	public void setCurrentFocusOff()
	{
		if(currentFocusBtn != null)
		{
			currentFocusBtn.showFocus(false);
		}
	}
	
	public virtual void setFocusOver(FocusedButton focusBtn)
	{
		if(buttons.Contains(focusBtn))
		{
			deFocusCurrent();
			setFocus(focusBtn);
		}
	}	
	
	/// <summary>
	/// Focus changes always unfocus the previous button first, because setFocus alone only turns
	/// the new one on.
	/// </summary>
	public void setFocusOver(int ind)
	{
		deFocusCurrent();
		setFocus(ind);
	}
	
	public void setFocus(FocusedButton focusBtn)
	{
		if(buttons.Contains(focusBtn))
		{
			int ind = buttons.IndexOf(focusBtn);
			setFocus(ind);
		}
	}
	
	/// <summary>
	/// An index at or past buttons.Count leaves focus unchanged, for example setFocus(0) on an
	/// empty list.
	/// </summary>
	public void setFocus(int ind)
	{
		if(buttons.Count > ind)
		{
			currentFocusBtn = buttons[ind];
			currentFocusBtn.showFocus(true);
		}
	}
	
	public void deFocusCurrent()
	{
		if(currentFocusBtn != null)
		{
			currentFocusBtn.showFocus(false);
		}
	}
	
	protected void deFocus(FocusedButton focusBtn)
	{
		if(buttons.Contains(focusBtn))
		{
			int ind = buttons.IndexOf(focusBtn);
			deFocus(ind);
		}
	}
	
	protected void deFocus(int ind)
	{
		if(buttons.Count > ind)
		{
			buttons[ind].showFocus(false);
		}
	}
	
	public virtual void hide(bool hideNow = false)
	{
		for(int i = 0; i < panels.Length; i++)
		{
			if(hideNow)
			{
				// With hideNow each panel is dismissed through DismissBack and not through
				// Dismiss.
				panels[i].DismissBack();
			}
			else
			{
				panels[i].Dismiss();
			}
		}
		visible = false;
	}

	public bool isVisible()
	{
		return visible;	
	}
	
    /// <summary>
    /// Returns true only when focus moved. GUIController hides the cursor on true.
    /// </summary>
    public virtual bool HandleFocusInDirection(Direction dir)
    {
        if (currentFocusBtn != null)
        {
            FocusedButton nextButton = currentFocusBtn.GetNextButton(dir);
            if (nextButton != null)
            {
				deFocusCurrent();
                setFocus(nextButton);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true whenever a visible screen has a focused button, even if the press does nothing
    /// because the control is disabled or has no target method.
    /// </summary>
    public virtual bool HandleSubmitPress()
    {
        if (visible && currentFocusBtn != null)
        {
            currentFocusBtn.handlePress();
            return true;
        }
        return false;
    }
	
	/// <summary>
	/// The base version reports every back press as handled, so GUIController hides the cursor and
	/// stops input for that frame.
	/// </summary>
	public virtual bool HandleBackPress()
    {
		return true;	
	}
}
