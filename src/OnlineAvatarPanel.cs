/*
 * Shows a lobby player's name and rank on the online select screen. It sizes the name background
 * to the text and, on right-side panels, slides the avatar to keep clear of it.
 */
using System;
using UnityEngine;

/// <summary>
/// Delegate OnRankUpdated
/// </summary>
public delegate void OnRankUpdated(int newRank, int difference);

/// <summary>
/// player panel in Online character select screen
/// </summary>
public class OnlineAvatarPanel : AvatarPanel
{
	public GameObject notYetText;
	public Transform bkgTransform;
	public Transform avatarTransform;
	public bool isRightSide;

	public event OnRankUpdated onRankUpdated;

	/// <summary>
	/// resets player info
	/// </summary>
	public override void Reset()
	{
		ResetAvatar();
		ResetLevel();
		ResetRank();
		ResetSkill();
		RefreshName("EMPTY");
	}

	public override void RefreshName(string shortName)
	{
		// A name of exactly 14 characters is not shortened but still gains the "..." suffix.
		if (shortName.Length >= 14)
		{
			shortName = shortName.Substring(0, 14);
			shortName = string.Format("{0}...", shortName);
		}
		this.avatarName.Text = shortName;
		// A name 4 units wide gives 4 × 1.25 + 2.2 = 7.2, inside the 5 to 8.2 clamp.
		float bkgWidth = Mathf.Clamp(this.avatarName.Width * 1.25f + 2.2f, 5f, 8.2f);
		this.bkgTransform.localScale = new Vector3(bkgWidth, 1.7f, 1f);
		if (this.isRightSide)
		{
			// Maps the background width onto avatar x: 5 gives -1.4, 8.2 gives -3.4, and 7.2 gives
			// about -2.78.
			float avatarX = Mathf.Lerp(-1.4f, -3.4f, Mathf.InverseLerp(5f, 8.2f, bkgWidth));
			this.avatarTransform.localPosition = new Vector3(avatarX, this.avatarTransform.localPosition.y, this.avatarTransform.localPosition.z);
		}
	}

	public override void RefreshRank(int rank)
	{
		// A rank of zero or below means unranked and shows the placeholder object instead of a
		// number.
		if (rank > 0)
		{
			this.notYetText.SetActive(false);
			base.avatarRank.gameObject.SetActive(true);
			base.avatarRank.Text = ((rank > 0) ? rank.ToString() : "---");
		}
		else
		{
			this.notYetText.SetActive(true);
			base.avatarRank.gameObject.SetActive(false);
		}
	}
}
