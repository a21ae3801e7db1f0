/*
 * Fills a result row for one player with win cups and score from GameFactory. It shows either the
 * local or the online avatar depending on isLocal and clears the ready marker.
 */
using UnityEngine;

public class ResultPlayerLabel : MonoBehaviour 
{
	public PlayerWinsCounter playerWinsCounter;
	public LocalPlayerAvatar localPlayerAvatar;
	public OnlinePlayerAvatar onlinePlayerAvatar;
	public GameObject readyObj;
	
	public GameObject localPlayerBkg;
	
	public SpriteText scoreLabel;
	
	private int playerID;
	
	private bool isReady = false;
	
	public int GetPlayerID {get{return playerID;}}
	
	public void OnShow(PlayerID playerId, bool isLocal)
	{
		playerID = (int)playerId;
		
		playerWinsCounter.SetWinCount(GameFactory.Instance.GetPlayerWins(playerId));
		
		SetReadyState(false);
		
		if(isLocal)
		{
			localPlayerBkg.SetActive(false);
			
			localPlayerAvatar.gameObject.SetActive(true);
			onlinePlayerAvatar.gameObject.SetActive(false);
			
			scoreLabel.Text = GameFactory.Instance.GetPlayerPoints(playerId).ToString();
			
			localPlayerAvatar.OnShow(PlayerFactory.GetCurrentPlayerID(playerId), playerId);
		}
		else
		{
			// For a non-local label, the background object is shown only for player One.
			localPlayerBkg.SetActive(playerId == PlayerID.One);
			
			localPlayerAvatar.gameObject.SetActive(false);
			onlinePlayerAvatar.gameObject.SetActive(true);
			
			scoreLabel.Text = GameFactory.Instance.GetPlayerPoints(playerId).ToString();
			
			onlinePlayerAvatar.OnShow(playerId);
		}
	}
	
	public bool IsReady { get {return isReady;} }

	/// <summary>
	/// readyObj may be unassigned; the flag is still stored.
	/// </summary>
	public void SetReadyState(bool state)
	{
		isReady = state;
		
		if(readyObj != null)
		{
			readyObj.SetActive(state);
		}
	}
}
