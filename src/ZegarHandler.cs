using UnityEngine;

/// <summary>
/// Base for clock-face reactions to the score; both hooks do nothing by default.
/// </summary>
public class ZegarHandler : MonoBehaviour {
	
	// Use this for initialization
	public virtual void init () {
	
	}

	public virtual void handleScore(int score){

	}
}
