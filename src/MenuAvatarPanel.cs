/*
 * Shows the local Steam user's name, avatar, skill, rank and level on a menu panel. Saved values
 * are shown first. A coroutine then waits until the platform reports leaderboards found, registers
 * OnLeaderboardUploaded and downloads the skill board. Upload and download results both refresh
 * the display and store positive skill and rank values through SaveManager, falling back to saved
 * ones when Steam reports zero. Rank stays hidden behind notYetText until five multiplayer games
 * have been played.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
public class MenuAvatarPanel : AvatarPanel
{
    public GameObject notYetText;
    public Transform bkgTransform;
    public event OnRankUpdated onRankUpdated;

    public void Initialize()
    {
        SetUpAvatar();
        StartCoroutine(PrepareCallbacks());
    }

    public void SetUpAvatar()
    {
        RefreshName();
        RefreshTexture();
        RefreshSkill(SaveManager.GetIntValue(IntKeys.LastSkill));
        RefreshRank(SaveManager.GetIntValue(IntKeys.LastRank));
        RefreshLevel(SaveManager.GetCurrentLevel());
        StartCoroutine(PrepareCallbacks());
    }

    /// <summary>
    /// Polls every 0.1 seconds with no limit, so nothing is registered or downloaded while
    /// leaderboards are not found.
    /// </summary>
    IEnumerator PrepareCallbacks()
    {
        while(!Platform.Current.LeaderboardsFound)
        {
            yield return new WaitForSeconds(0.1f);
        }
        Platform.Current.SetLeaderboardUploadedCallback(OnLeaderboardUploaded);
        DownloadLeaderboards();
    }

    /// <summary>
    /// Names of 14 or more characters are cut to 14 and get "...", so a 20-character name shows as
    /// 17 characters. The background width is the text width times 1.25 plus 2.2, kept between 5
    /// and 8.2: width 4 gives 7.2, and width 6 gives 8.2.
    /// </summary>
    public override void RefreshName()
    {
        string name = SteamFriends.GetPersonaName();
        if (name.Length >= 14)
        {
            name = name.Substring(0, 14);
            name = string.Format("{0}...", name);
        }
        avatarName.Text = name;
        float bkgWidth = Mathf.Clamp((avatarName.Width * 1.25f) + 2.2f, 5f, 8.2f);
        bkgTransform.localScale = new Vector3(bkgWidth, 1.7f, 1f);
    }

    public void RefreshTexture()
    {
        Texture2D texture = GetAvatar(SteamUser.GetSteamID());
        SetAvatarTexture(texture);
    }
    
    /// <summary>
    /// Returns null when Steam has no avatar image id (0 or less), when copying the pixels fails,
    /// or after logging an exception. The buffer holds 4 bytes per pixel for Steam's 64x64 medium
    /// avatar, 16384 bytes.
    /// </summary>
    public Texture2D GetAvatar(CSteamID steamID)
    {
		try
		{
            int avatarSize = 64;
			int imageID = SteamFriends.GetMediumFriendAvatar(steamID);
			bool isValid = false;
			Texture2D texture = new Texture2D(avatarSize, avatarSize, TextureFormat.RGBA32, false);
			
			byte[] avatarPixels = new byte[0];
			if (imageID > 0)
			{
				int totalSize = 4 * avatarSize * avatarSize;
				avatarPixels = new byte[totalSize];
				isValid = SteamUtils.GetImageRGBA(imageID, avatarPixels, totalSize);
			}
			if (isValid)
			{
				texture.LoadRawTextureData(avatarPixels);
				texture.Apply();
				return texture;
			}
		}
		catch (Exception e)
		{
			Debug.Log (e.Message);
		}
		return null;
    }

    /// <summary>
    /// Rank shows only after at least five multiplayer games; a rank of 0 or below shows as "---".
    /// </summary>
    public override void RefreshRank(int rank)
    {
        if(SaveManager.GetULongValue(ULongKeys.TotalMultiPlays) >= 5)
        {
            notYetText.SetActive(false);
            avatarRank.gameObject.SetActive(true);
            avatarRank.Text = rank > 0 ? string.Format("{0}", rank) : "---";
        }
        else
        {
            notYetText.SetActive(true);
            avatarRank.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Saved values are shown before the request, and the request is made only at five or more
    /// multiplayer games.
    /// </summary>
    public void DownloadLeaderboards()
    {
        RefreshSkill(SaveManager.GetIntValue(IntKeys.LastSkill));
        RefreshRank(SaveManager.GetIntValue(IntKeys.LastRank));
        if(SaveManager.GetULongValue(ULongKeys.TotalMultiPlays) >= 5)
            Platform.Current.DownloadLeaderboardEntries(LeaderboardID.Skill, 0, 0, false, OnLeaderboardDownloaded);
    }

    /// <summary>
    /// Acts only for a successful Skill upload, and only when no rank is saved yet (below 0) or the
    /// score changed. A zero score or rank from Steam falls back to the saved value, and only
    /// positive values are saved. difference is negative when the new global rank number is lower
    /// than the previous one, for example 95 after 120.
    /// </summary>
    void OnLeaderboardUploaded(LeaderboardID leaderboardID, LeaderboardScoreUploaded_t leaderboard)
    {
        int rank = SaveManager.GetIntValue(IntKeys.LastRank);
        int skill = SaveManager.GetIntValue(IntKeys.LastSkill);
        if (leaderboardID == LeaderboardID.Skill && leaderboard.m_bSuccess != 0 && (rank < 0 || (rank >= 0 && leaderboard.m_bScoreChanged != 0)) )
        {
            int score = leaderboard.m_nScore == 0 ? skill : leaderboard.m_nScore;
            int difference = leaderboard.m_nGlobalRankNew.CompareTo(leaderboard.m_nGlobalRankPrevious);
            RefreshSkill(score);
            if (score > 0)
            {
                SaveManager.SetIntValue(IntKeys.LastSkill, score);
            }
            int newRank = leaderboard.m_nGlobalRankNew == 0 ? rank : leaderboard.m_nGlobalRankNew;
			RefreshRank(newRank);
            if (newRank > 0)
            {
                SaveManager.SetIntValue(IntKeys.LastRank, newRank);
            }
            PlayerPrefs.Save();
            if (onRankUpdated != null)
                onRankUpdated(newRank, difference);

            MultiplayerManager.Instance.UpdateRankAndSkill();
        }
    }

    /// <summary>
    /// Only the entry for the local Steam user is used, with the same zero fallbacks as the upload
    /// path. Unlike that path, this one neither raises onRankUpdated nor notifies
    /// MultiplayerManager.
    /// </summary>
    protected void OnLeaderboardDownloaded(List<LeaderboardEntry_t> entries)
    {
        int rank = SaveManager.GetIntValue(IntKeys.LastRank);
        int skill = SaveManager.GetIntValue(IntKeys.LastSkill);
        foreach(LeaderboardEntry_t entry in entries)
        {
            if (entry.m_steamIDUser.m_SteamID == SteamUser.GetSteamID().m_SteamID)
            {
                int score = entry.m_nScore == 0 ? skill : entry.m_nScore;
                RefreshSkill(score);
                if (score > 0)
                {
                    SaveManager.SetIntValue(IntKeys.LastSkill, score);
                }
                int newRank = entry.m_nGlobalRank == 0 ? rank : entry.m_nGlobalRank;
                RefreshRank(newRank);
                if (newRank > 0)
                {
                    SaveManager.SetIntValue(IntKeys.LastRank, newRank);
                }
            }
        }
    }
}
