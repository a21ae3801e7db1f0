/*
 * Overlay with a status message, a progress bar and one back button. Show brings in the dimming
 * and status panels, resets progress to zero, and enables input only from the next frame. After
 * that, LateUpdate turns a Start or Back press into a press of the back button while the button is
 * enabled. OnBack notifies the multiplayer manager one frame later.
 */
using System.Collections;
using UnityEngine;

public class StatusBarPanel : MonoBehaviour
{
    public MultiplayerStatusBar statusBar;
    public FocusedButton backButton;
    public UIPanel blackPanel;
    public UIPanel thisPanel;

    private bool isVisible;
    private bool inputEnabled = false;


    public void Show(string message, bool showDots, bool buttonActive)
    {
        blackPanel.BringIn();
        thisPanel.BringIn();
        statusBar.UpdateStatusMessage(message, showDots);

        // Focus is shown only when the panel first becomes visible, not on later Show calls that
        // just update the message.
        if (!isVisible)
        {
            backButton.showFocus(true);
        }

        isVisible = true;

        if (buttonActive)
        {
            backButton.button.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        }
        else
        {
            backButton.button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        }

        UpdateProgressValue(0);
        // Input stays off until one frame passes, so a press in the same frame as Show is not
        // handled.
        inputEnabled = false;
        StopCoroutine("Delay");
        StartCoroutine("Delay");
    }

    private IEnumerator Delay()
    {
        yield return null;
        inputEnabled = true;
    }

    public void Hide()
    {
        blackPanel.Dismiss();
        thisPanel.Dismiss();
        isVisible = false;
    }

    public void OnBack()
    {
        // Cancels a pending input enable, then defers the back action by one frame.
        StopCoroutine("Delay");
        StartCoroutine(DelayBack());
    }
    
    private IEnumerator DelayBack()
    {
        yield return null;
        MultiplayerManager.Instance.OnStatusButton();
    }

    public void UpdateProgressValue(float value)
    {
        statusBar.UpdateProgressValue(value);
    }

    public bool IsVisible()
    {
        return isVisible;
    }

    public void LateUpdate()
    {
        if (isVisible && inputEnabled && backButton.button.controlIsEnabled)
        {
            HandleInput();
        }
    }

    public void HandleInput()
    {
        if (UIManager.instance.blockInput)
        {
            return;
        }

        if (InputHandlerManager.Instance.StartPressed() ||
            InputHandlerManager.Instance.BackPressed())
        {
            backButton.ForcePress();
        }
    }

    public void OnButtonDown()
    {
        backButton.OnPressDown();
    }

    public void OnButtonUp()
    {
        backButton.OnPressUp();
    }
}
