/*
 * Gives a menu button keyboard and gamepad focus, neighbour links for directional navigation,
 * press tinting and a click action. Awake fixes the two tint colours and builds the neighbour
 * list. Callers set focus with showFocus, ask GetNextButton for the neighbour in a direction, and
 * run the action with handlePress, which needs focus, or ForcePress, which does not. The action
 * goes to whichever of button or button3d is set, and button takes precedence when both are.
 */
using UnityEngine;
using System.Collections.Generic;

public class FocusedButton : MonoBehaviour
{
	public Renderer[] thisRenderer;
	public UIButton button;
	public UIButton3D button3d;
	public UIPanel panel;
	public FocusedButton upButton, downButton, leftButton, rightButton;
	/// <summary>
	/// Holds the left, down, right and up links in that order and is indexed by (int)Direction, so
	/// the order must match Direction's integer values. It is built from the link fields only when
	/// CreateFocusList runs, so later changes to those fields take effect only after
	/// CreateFocusList is called again.
	/// </summary>
	protected List<FocusedButton> focusDirection;
	private Color pressColor, normalColor;
	protected bool focused = false;
	public bool playClick = true;
	public bool dontNavigate = false;
	
	private void Awake() 
	{
		// The pressed tint is darker than the normal tint, so a held button dims and returns to
		// normal on release.
		pressColor = new Color (0.35f, 0.35f, 0.35f);
		normalColor = new Color (0.5f, 0.5f, 0.5f);
		CreateFocusList();
	}
	
	public void CreateFocusList()
	{
		focusDirection = new List<FocusedButton>();
		focusDirection.Add(leftButton);
		focusDirection.Add(downButton);
		focusDirection.Add(rightButton);
		focusDirection.Add(upButton);
	}
	
	public FocusedButton GetNextButton(Direction dir)
	{
		return CheckButton(this, this, dir, new List<FocusedButton>());
	}
	
	/// <summary>
	/// Follows links in one direction past inactive buttons. Returns null on a missing link or if
	/// the chain leads back to the start or to a button it has passed, so a closed loop of disabled
	/// buttons cannot recurse forever.
	/// </summary>
	private FocusedButton CheckButton(FocusedButton startBtn, FocusedButton focusBtn, Direction dir, List<FocusedButton> passed)
	{
		FocusedButton nextBtn = null;
		// Example: A links right to B, B is inactive and links right to C, and C is active.
		// CheckButton adds B to passed and recurses from B, and C is returned.
		if (focusBtn == null)
		{
			return null;
		}
		// The startBtn and passed check runs before the null check, but a null link still ends in
		// the null return below.
		nextBtn = focusBtn.focusDirection[(int)dir];	
		if (startBtn == nextBtn || passed.Contains(nextBtn))
		{
			return null;
		}
		if (nextBtn != null)
		{
			if (nextBtn.IsEnabled() == false)
			{
				passed.Add(nextBtn);
				nextBtn = CheckButton(startBtn, nextBtn, dir, passed);
			}
			return nextBtn;
		}		
		return null;
	}
	
	/// <summary>
	/// Navigation skips only buttons whose GameObject is inactive. A button whose control is
	/// disabled can still take focus, and only its press is refused.
	/// </summary>
	public bool IsEnabled()
	{
		return this.gameObject.activeInHierarchy;
	}
	
	public bool IsControlEnabled()
	{
		bool enabled = true;
		if(button != null)
		{
			enabled = button.controlIsEnabled;
		}
		else
		if(button3d != null)
		{
			enabled = button3d.controlIsEnabled;
		}
		return enabled;
	}
	
	public bool IsFocused()
	{
		return focused;
	}
	
	/// <summary>
	/// Puts the UI control back into its NORMAL state when the mouse returns over this button, but
	/// only when the button is both active and enabled.
	/// </summary>
	public void SetCursorOver()
	{
		if(button != null)
		{
			if(IsEnabled() && IsControlEnabled())
			{
				button.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			}
		}
		else
		if(button3d != null)
		{
			if(IsEnabled() && IsControlEnabled())
			{
				button3d.SetControlState(UIButton3D.CONTROL_STATE.NORMAL);
			}
		}
	}

	public virtual void showFocus(bool show)
	{
		focused = show;
		if (focused)
		{
			if (panel != null)
			{
				panel.BringIn();
			}
		}
		else
		{
			// Losing focus also clears the pressed tint, so a button that is unfocused while held
			// does not stay dimmed.
			OnPressUp();
			if (panel != null)
			{
				panel.Dismiss();
			}
		}
	}

	public void OnPressDown()
	{
		if (thisRenderer != null && thisRenderer.Length > 0)
		{
			for (int i = 0; i < thisRenderer.Length; i++)
			{
				thisRenderer[i].material.color = pressColor;
			}
		}
		if(playClick)
		{
			GameEngine.Instance.playClick();
		}				
	}
	
	public void OnPressUp()
	{
		if (thisRenderer != null && thisRenderer.Length > 0)
		{
			for (int i = 0; i < thisRenderer.Length; i++)
			{
				thisRenderer[i].material.color = normalColor;
			}
		}
	}
	
	public void handlePress()
	{
		// The action is scheduled through MonoBehaviour.Invoke on the target script by method
		// name, with zero delay, and is not called directly.
		if (focused && IsControlEnabled())
		{
			OnPressUp();
			if(button != null && button.scriptWithMethodToInvoke != null && button.methodToInvoke != null)
			{
				if(playClick)
				{
					GameEngine.Instance.playClick();
				}
				button.scriptWithMethodToInvoke.Invoke(button.methodToInvoke, 0);	
			}
			else
			if(button3d != null && button3d.scriptWithMethodToInvoke != null && button3d.methodToInvoke != null)
			{
				if(playClick)
				{
					GameEngine.Instance.playClick();
				}
				button3d.scriptWithMethodToInvoke.Invoke(button3d.methodToInvoke, 0);	
			}
		}
	}
	
	/// <summary>
	/// Does the same as handlePress but skips the focus and enabled checks, so it fires even on an
	/// unfocused or disabled button.
	/// </summary>
	public void ForcePress()
	{
		OnPressUp();
		if(button != null && button.scriptWithMethodToInvoke != null && button.methodToInvoke != null)
		{
			if(playClick)
			{
				GameEngine.Instance.playClick();
			}
			button.scriptWithMethodToInvoke.Invoke(button.methodToInvoke, 0);	
		}
		else
		if(button3d != null && button3d.scriptWithMethodToInvoke != null && button3d.methodToInvoke != null)
		{
			if(playClick)
			{
				GameEngine.Instance.playClick();
			}
			button3d.scriptWithMethodToInvoke.Invoke(button3d.methodToInvoke, 0);	
		}
	}

}
