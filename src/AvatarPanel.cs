/*
 * Drives one player's avatar display: it swaps the portrait texture on a renderer, writes level,
 * skill and rank text, tints the border sprite, and shows, hides or animates the panel in and out.
 * Rank and skill values of zero or below show "-", and a null texture falls back to
 * avatarDefaultTex. Awake, Reset and both RefreshName overloads are empty virtual hooks for
 * subclasses to fill; AvatarsManager calls Reset when it shows the other avatars.
 */
using UnityEngine;

public class AvatarPanel : MonoBehaviour
{
	public UIPanel avatarPanel;
	public GameObject avatarParent;
	public Renderer avatarRenderer;
	public ShadowText avatarName;
	public ShadowText avatarLevel;
	public ShadowText avatarSkill;
	public ShadowText avatarRank;
	public PackedSprite borderSprite;
	
	public Texture2D avatarDefaultTex;
	
	protected virtual void Awake() {
	
		
	}

    public void SetBorderSpriteColor(Color color)
    {
        borderSprite.SetColor(color);
    }

    public virtual void Reset()
    {

    }

    /// <summary>
    /// The texture set here stays on the renderer's material until ResetAvatar or another call
    /// replaces it; null shows avatarDefaultTex instead of clearing the portrait.
    /// </summary>
    public void SetAvatarTexture(Texture2D tex)
    {
        if (tex != null)
        {
            avatarRenderer.material.mainTexture = tex;
        }
        else
        {
            avatarRenderer.material.mainTexture = avatarDefaultTex;
        }
    }

    public Texture GetPlayerAvatarTexture()
    {
        return avatarRenderer.material.mainTexture;
    }

    public void ResetAvatar()
    {
        avatarRenderer.material.mainTexture = avatarDefaultTex;
    }


    public virtual void RefreshRank(int rank)
    {
        if (rank > 0)
        {
            avatarRank.Text = rank.ToString();
        }
        else
        {
            avatarRank.Text = "-";
        }
    }

    public void RefreshSkill(int skill)
    {
        if (skill > 0)
        {
            avatarSkill.Text = skill.ToString();
        }
        else
        {
            avatarSkill.Text = "-";
        }
    }

    /// <summary>
    /// Unlike rank and skill there is no range check, so 0 shows "LEVEL 0"; ResetLevel is the way
    /// to show "LEVEL -".
    /// </summary>
    public void RefreshLevel(int level)
    {
            avatarLevel.Text = "LEVEL " + level;
    }

    public void ResetSkill()
    {
            avatarSkill.Text = "-";
    }

    public void ResetRank()
    {
            avatarRank.Text = "-";
    }

    public void ResetLevel()
    {
            avatarLevel.Text = "LEVEL -";
    }

    public virtual void RefreshName(string fullName)
    {

    }

    public virtual void RefreshName()
    {

    }

	public void Hide() {
		avatarParent.SetActive(false);
	}

	public void Show() {
		avatarParent.SetActive(true);
	}

    public void BringIn()
    {
        avatarPanel.BringIn();
    }

    public void Dismiss()
    {
        avatarPanel.Dismiss();
    }

}
