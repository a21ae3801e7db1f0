/*
 * End-of-game screen for single play. initData sets the best score and record badge at once. It
 * then starts a coroutine that waits 1.3 seconds before showing the score, filling the level bar,
 * enabling input and playing the score sound. Play restarts the game and quit returns to the menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EndScreen : GameScreen {
	public LevelProgressBar levelProgressBar;
	public ScoreCounter scoreCounter;
	public GameObject newRecord;
	public AudioSource scoreSource;
	public SpriteText bestScoreText;
	
	public void initData(int score, int best, bool rec) {
		StartCoroutine(scheduledSetScore(score, 1.3f));
		levelProgressBar.PrepareProgressBar();
		bestScoreText.Text = best.ToString();
		newRecord.SetActive(rec);
	}
	
	public override void show() {
		base.show();
	}
	
	IEnumerator scheduledSetScore(int val, float time) {
		yield return new WaitForSeconds(time);
		scoreCounter.showScore(val);
		// The bar receives a tenth of the score, so a score of 250 passes 25.
		levelProgressBar.Show(val*0.1f);
		
		GameEngine.Instance.EnableInput();
		
		if (GameEngine.isSFXOn) {
			scoreSource.Play();
		}
	}
	
	public void OnPlay() {
		GameEngine.Instance.OnRestartSinglePlayer();
	}
	
	public void OnQuit() {
		levelProgressBar.Skip();		
		GameEngine.Instance.BackToMenuFromSinglePlay();
	}

	public override bool HandleBackPress() {
		base.HandleBackPress();
		OnQuit();
		return true;
	}
}
