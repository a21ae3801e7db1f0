/*
 * Shows one fly avatar out of a set and labels it with a one-based player number in that player's
 * colour. The name text is optional.
 */
using UnityEngine;

public class LocalPlayerAvatar : MonoBehaviour {
	
    public GameObject[] flyAvatars;
    public ShadowText playerNameText;
    public Color[] nameColors;

    public void OnShow(int id, PlayerID playerId = PlayerID.One){
        for(int i = 0; i < flyAvatars.Length; i++){
            flyAvatars[i].SetActive(false);
        }

        flyAvatars[id].SetActive(true);


        if(playerNameText != null){
            playerNameText.Text = string.Format("PLAYER {0}", (int)playerId + 1);
            playerNameText.SetColor(nameColors[(int)playerId]);
        }
    }
}
