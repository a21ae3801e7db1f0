/*
 * Shows a lobby member's name and avatar texture for a player slot, looked up by the numeric
 * player ID. Long names are shortened, a missing member shows EMPTY, and a missing texture falls
 * back to the default one.
 */
using UnityEngine;

public class OnlinePlayerAvatar : MonoBehaviour {

    public Renderer avatarRenderer;
    public ShadowText avatarName;
    public Texture2D avatarDefaultTex;

    public void OnShow(PlayerID playerId = PlayerID.One){
        RefreshName(playerId);
        RefreshTexture(playerId);
    }

    public void RefreshName(PlayerID playerId){

        LobbyMember member = LobbyMembersManager.GetLobbyMemberById((int)playerId);

        string btext = string.Empty;

        if(member != null){

            btext = member.name;

            // A name of 14 or more characters keeps its first 14 and gets an ellipsis, so a
            // 20-character name shows as 17 characters.
            if(btext.Length >= 14){
                btext = btext.Substring(0, 14);
                btext = string.Format("{0}...", btext);
            }

        }else{
            btext = "EMPTY";
        }

        avatarName.Text = btext;
    }

    public void RefreshTexture(PlayerID playerId){
        Texture2D avatarTex = LobbyMembersManager.GetPlayerAvatar((int)playerId);
        SetAvatarTexture(avatarTex);
    }

    public void SetAvatarTexture(Texture2D tex){
        if(tex != null){
            avatarRenderer.material.mainTexture = tex;
        }else{
            avatarRenderer.material.mainTexture = avatarDefaultTex;
        }
    }

    public void ResetAvatar(){
        avatarRenderer.material.mainTexture = avatarDefaultTex;
    }
}
