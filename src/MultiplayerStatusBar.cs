/*
 * Runs a multiplayer status line made of a message text, trailing dots and a progress bar.
 * UpdateStatusMessage sets the text and then shows or hides the dots, and ShowDots places them
 * just to the right of the text.
 */
using UnityEngine;

public class MultiplayerStatusBar : MonoBehaviour
{
    public ShadowText statusMsg;
    public StatusDots statusDots;
    public UIProgressBar progressBar;
    float dotTime;
    int dotCount;

	void Awake ()
    {
	
	}
	

	/// <summary>
	/// An empty or null message clears the text but leaves the dots and the text object as they
	/// are. Nothing happens without statusMsg.
	/// </summary>
	public void UpdateStatusMessage (string msg, bool showDots)
    {
        if(string.IsNullOrEmpty(msg))
        {
            if (statusMsg != null)
            {
                statusMsg.Text = string.Empty;
            }
        }
        else
        {
            if (statusMsg != null)
            {
                if(!statusMsg.gameObject.activeSelf)
                {
                    statusMsg.gameObject.SetActive(true);
                }
                statusMsg.Text = msg;
                if(showDots)
                {
                    ShowDots();
                }
                else
                {
                    HideDots();
                }
            }
        }
	}

    public void UpdateProgressValue(float value)
    {
        progressBar.Value = value;
    }

    public void ShowDots()
    {
        if(statusMsg.Text.Length == 0)
        {
            HideDots();
        }
        else
        {
            Vector3 pos = statusMsg.transform.position;
            // Moves half the real width plus 0.02 past the text position, which lands just beyond
            // the right edge when the text is centred there: x 1 with width 3 gives 2.52.
            pos.x = pos.x + (statusMsg.RealWidth * 0.5f + 0.02f);
            statusDots.transform.position = pos;
            statusDots.gameObject.SetActive(true);
        }
    }

    public void HideDots()
    {
        statusDots.gameObject.SetActive(false);
    }
}
