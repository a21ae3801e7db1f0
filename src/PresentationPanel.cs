using Steamworks;
using System.Collections;
using UnityEngine;

/// <summary>
/// Presentation panel.
/// </summary>
public class PresentationPanel : MonoBehaviour
{
	public ShadowText rankText;
	public ShadowText winsText;
	public ShadowText bestText;

	private ulong steamId;
	private bool isPlaying;

	public void UpdateInfo(int rank, int wins, int best)
	{
		rankText.Text = (rank > 0) ? rank.ToString() : "NOT YET";
		winsText.Text = wins.ToString();
		bestText.Text = best.ToString();
	}

	/// <summary>
	/// Gets a value indicating whether this instance is playing.
	/// </summary>
	/// <value><c>true</c> if this instance is playing; otherwise, <c>false</c>.</value>
	public bool IsPlaying
	{
		get
		{
			return this.isPlaying;
		}
	}

	/// <summary>
	/// Waits for opponents data.
	/// </summary>
	/// <param name="steamId">Steam identifier.</param>
	public void WaitForOpponentData(ulong steamId)
	{
		this.steamId = steamId;
		// Started by name so StopCoroutine("WaitForData") can stop it. Renaming the method breaks
		// both calls.
		base.StartCoroutine("WaitForData");
	}

	/// <summary>
	/// Stops the coroutine of waiting for opponents data.
	/// </summary>
	public void StopWaitingForOpponentData()
	{
		base.StopCoroutine("WaitForData");
		this.isPlaying = false;
	}

	/// <summary>
	/// Wait for data in coroutine with timeout of 15 seconds
	/// </summary>
	/// <returns>The data.</returns>
	private IEnumerator WaitForData()
	{
		CSteamID steamID = new CSteamID(this.steamId);
		this.isPlaying = true;
		// Uses real time, so the 15 s timeout is not affected by Time.timeScale.
		float startTime = Time.realtimeSinceStartup;
		bool exit = false;
		do
		{
			// Polled once per frame until the member validates.
			exit = LobbyMembersManager.RefreshAndValidateLobbyMember(steamID);
			float currTime = Time.realtimeSinceStartup - startTime;
			//check for 15 seconds timeout for receiving lobby member msg
			if (currTime > 15f)
			{
				//weird, but let's just force the presentation start (after the loop) to display just avatar name tag
				Debug.LogWarning("TimeOut! Failed to refresh lobby member!");
				break;
			}
			if (!exit)
			{
				yield return null;
			}
		}
		while (!exit);
		this.isPlaying = false;
		PresentationManager.Instance.OnOpponentDataReceived(this.steamId);
	}

	/// <summary>
	/// Starts the presentation.
	/// </summary>
	/// <param name="steamId">Steam identifier.</param>
	public void StartPresentation(ulong steamId)
	{
		this.steamId = steamId;
		base.StartCoroutine("OpponentPresentation");
	}

	/// <summary>
	/// Stops the presentation.
	/// </summary>
	public void StopPresentation()
	{
		// Only clears the flag; no coroutine is stopped.
		this.isPlaying = false;
	}

	/// <summary>
	/// Opponents the presentation.
	/// </summary>
	private IEnumerator OpponentPresentation()
	{
		this.isPlaying = true;
		// Uses scaled time, so the 3 s presentation stretches or pauses with Time.timeScale.
		yield return new WaitForSeconds(3f);
		this.isPlaying = false;
		PresentationManager.Instance.OnPresentationEnded(this.steamId);
		this.StopPresentation();
	}
}
