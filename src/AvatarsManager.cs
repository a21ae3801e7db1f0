/*
 * Routes each per-player avatar update to the AvatarPanel at index playerId and exposes itself
 * through the static Instance set in Awake. Every playerId must be a valid index into avatarPanel,
 * and border colours are looked up by casting BorderColorType to an index into borderColor.
 */
using UnityEngine;


public class AvatarsManager : MonoBehaviour
{

    public static AvatarsManager Instance;

    public Color[] borderColor;

    public AvatarPanel[] avatarPanel;

    void Awake()
    {
        Instance = this;
    }

	public void ShowAvatar(int playerId) {
		avatarPanel[playerId].Show();
	}

	public void HideAvatar(int playerId) {
		avatarPanel[playerId].Hide();
	}

    public void HideOtherAvatars()
    {
        // Starts at 1, so panel 0 is never touched; the others are hidden here, or in
        // ShowOtherAvatars shown and then cleared with Reset.
        for (int i = 1; i < avatarPanel.Length; i++)
        {
            avatarPanel[i].Hide();
        }
    }

    public void ShowOtherAvatars()
    {
        for (int i = 1; i < avatarPanel.Length; i++)
        {
            avatarPanel[i].Show();
            avatarPanel[i].Reset();
        }
    }

    public void ResetAvatar(int playerId) {
        avatarPanel[playerId].Reset();
    }

    public void UpdateAvatarName(int playerId, string name) {
        avatarPanel[playerId].RefreshName(name);
    }

    public void UpdateAvatarTexture(int playerId, Texture2D tex) {
        avatarPanel[playerId].SetAvatarTexture(tex);
    }

    public void UpdateAvatarSkill(int playerId, int skill) {
        avatarPanel[playerId].RefreshSkill(skill);
    }

    public void UpdateAvatarRank(int playerId, int rank) {
        avatarPanel[playerId].RefreshRank(rank);
    }

    public void UpdateAvatarLevel(int playerId, int level) {
        avatarPanel[playerId].RefreshLevel(level);
    }

    public void SetAvatarBorderColor(int playerId, BorderColorType colorType) {
        // The enum's numeric value picks the colour, so borderColor must be long enough for every
        // BorderColorType value passed in.
        avatarPanel[playerId].SetBorderSpriteColor(borderColor[(int)colorType]);
    }

}
