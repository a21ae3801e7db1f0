/*
 * End-of-round and end-of-match screen for local play. initData credits a win to the first player
 * in the result list and fills the result labels. It also sets up the buttons for round or match
 * state and primes the level bar. After 1.3 seconds it animates that player's points as experience
 * and enables input. Play, Rematch and Quit skip the bar animation first, so the saved experience
 * is shown at once.
 */
using UnityEngine;
using System.Collections;

public class LocalEndScreen : GameScreen{
	
    public ResultPlayerLabel[] resultPlayerLabel;
    public LevelProgressBar levelProgressBar;

    public GameObject[] roundNumber;

    public GameObject resultObj;
    public GameObject roundObj;

    public void initData(){
        System.Collections.Generic.List<int> results = new System.Collections.Generic.List<int>();
        
        // A finished match reads the result list, and an unfinished one reads the place list. Both
        // are read by index as player IDs.
        if(GameFactory.Instance.IsMatchOver()){
            results = GameFactory.Instance.GetPlayerResultList();
        }else{
            results = GameFactory.Instance.GetPlayerPlaceList();
        }

        GameFactory.Instance.IncreasePlayerWins((PlayerID)results[0]);

        GUIController.Instance.UpdateInGamePanel(2);
        for(int i = 0; i < resultPlayerLabel.Length; i++){
            resultPlayerLabel[i].OnShow((PlayerID)results[i], true);
        }

        // The first listed player's points become experience, and scheduledSetScore scales them by
        // 0.1. For example, 120 points adds 12.
        float addedExp = GameFactory.Instance.GetPlayerPoints((PlayerID)results[0]);
        SetUpRoundNumber();

        StartCoroutine(scheduledSetScore(addedExp, 1.3f));
        // The bar is prepared now, but the animation starts only after the 1.3 second delay, so
        // the bar first shows its state before the gain.
        levelProgressBar.PrepareProgressBar();
    }

    private void SetUpRoundNumber(){

        for(int i = 0; i < roundNumber.Length; i++){
            roundNumber[i].SetActive(false);
        }

        // Only one of buttons 0 and 1 is visible at a time. Button 2's left neighbour and the
        // initial focus follow whichever one is active, and CreateFocusList is called after the
        // link is set.
        if(GameFactory.Instance.IsMatchOver()){
            resultObj.SetActive(true);
            roundObj.SetActive(false);

            buttons[0].gameObject.SetActive(false);
            buttons[1].gameObject.SetActive(true);

            buttons[2].leftButton = buttons[1];
            buttons[2].CreateFocusList();

            setFocusOver(buttons[1]);
        }else{
            resultObj.SetActive(false);
            roundObj.SetActive(true);

            buttons[0].gameObject.SetActive(true);
            buttons[1].gameObject.SetActive(false);

            buttons[2].leftButton = buttons[0];
            buttons[2].CreateFocusList();

            setFocusOver(buttons[0]);

            // CurrentRound is used directly as an index into roundNumber.
            roundNumber[GameFactory.Instance.CurrentRound()].SetActive(true);
        }
    }

    private IEnumerator scheduledSetScore(float score, float time){
        yield return new WaitForSeconds(time);
        levelProgressBar.Show(score*0.1f);
        GameEngine.Instance.EnableInput();
    }

    public void OnPlay(){
        GameEngine.Instance.DisableInput();
        levelProgressBar.Skip();
        GameEngine.Instance.OnRestartLocalMultiPlayer(false);
    }

    public void OnRematch(){
        GameEngine.Instance.DisableInput();
        levelProgressBar.Skip();
        GameEngine.Instance.OnRestartLocalMultiPlayer(true);
    }

    public void OnQuit(){
        levelProgressBar.Skip();
        GameEngine.Instance.BackToMenuLocalPlay();
    }

    public override bool HandleSubmitPress(){

        if(GameFactory.Instance.IsMatchOver()){
            // Both of the first two buttons submit the same action, chosen by match state rather
            // than by which one has focus: rematch when the match is over, otherwise the next
            // round.
            if(currentFocusBtn == buttons[0] || currentFocusBtn == buttons[1]){
                OnRematch();
            }else{
                base.HandleSubmitPress();
            }
        }else{
            if(currentFocusBtn == buttons[0] || currentFocusBtn == buttons[1]){
                OnPlay();
            }else{
                base.HandleSubmitPress();
            }
        }
        
        return true;
    }

    public override bool HandleBackPress(){
        base.HandleBackPress();
        OnQuit();
        return true;
    }
}
