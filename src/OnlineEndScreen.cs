/*
 * End-of-round and end-of-match screen for online play, reached through the static Instance.
 * initData fills result labels for the players present, enables the fakeObjs entries in empty
 * slots, and sets up the buttons for round or match state. It then primes the level bar and
 * schedules the experience animation and, at match end, the rank change panel. The rank change is
 * computed from the menu avatar's onRankUpdated event against the value stored by
 * SetPreviousRankValue, and the skill change arrives through OnSkillChange. While the rank panel
 * is visible, focus, submit and back presses are refused.
 */
using UnityEngine;
using System.Collections;

public class OnlineEndScreen : GameScreen {

    /// <summary>
    /// Set in Awake, so the last instance to wake is the one used.
    /// </summary>
    public static OnlineEndScreen Instance;

    public ResultPlayerLabel[] resultPlayerLabel;
    public LevelProgressBar levelProgressBar;

    public GameObject[] roundNumber;

    public GameObject resultObj;
    public GameObject roundObj;

    public GameObject[] fakeObjs;

    public RankChangePanel rankChangePanel;

    private int lastRankValue;

    private int rankChange;
    private int skillChange;

	void Awake(){
        Instance = this;
	}

	void Start(){
        GameEngine.Instance.guiController.menuAvatar.onRankUpdated += OnRankUpdated;
	}

    /// <summary>
    /// Resets rankChange, so a rank update has to arrive before the panel shows a non-zero change.
    /// </summary>
    public void SetPreviousRankValue(int rank){
        lastRankValue = rank;
        rankChange = 0;
    }

    /// <summary>
    /// The change is positive when the rank number falls, so 12 to 9 gives 3. A stored rank of zero
    /// or less counts as no previous rank and forces the change to 0.
    /// </summary>
    private void OnRankUpdated(int newRank, int isGreater){

        rankChange = lastRankValue - newRank;
        if (lastRankValue <= 0) {
            rankChange = 0;
        }
    }

    public void OnSkillChange(int skillChange){
        this.skillChange = skillChange;
    }

    public override void show(){
        base.show();
        GameEngine.Instance.EnableInput();
    }

    public void initData(int winnerId, bool showRankChange = true){

        rankChangePanel.HideNow();

        // Re-enables the play button, which OnPlay disables once the local player is ready.
        buttons[0].button.SetControlState(UIButton.CONTROL_STATE.NORMAL);
    
        System.Collections.Generic.List<int> results = new System.Collections.Generic.List<int>();

        // Both branches read the result list. An unfinished match only turns off the rank panel.
        if(GameFactory.Instance.IsMatchOver()){
            results = GameFactory.Instance.GetPlayerResultList();
        }else{
            showRankChange = false;
            results = GameFactory.Instance.GetPlayerResultList();
        }

        int count = GameFactory.Instance.PlayersCount;

        GUIController.Instance.UpdateInGamePanel(count);

        // Labels past PlayersCount are hidden, and their fakeObjs entry is shown if it exists.
        // Every label's ready mark is cleared.
        for (int i = 0; i < resultPlayerLabel.Length; i++) {

            if(i >= count){
                resultPlayerLabel[i].gameObject.SetActive(false);
                
                if(fakeObjs[i] != null){
                    fakeObjs[i].SetActive(true);
                }

            }else{

                if(fakeObjs[i] != null){
                    fakeObjs[i].SetActive(false);
                }

                resultPlayerLabel[i].gameObject.SetActive(true);
                resultPlayerLabel[i].OnShow((PlayerID)results[i], false);
            }

            resultPlayerLabel[i].SetReadyState(false);
        }

        // Experience is based on PlayerID.One's points, scaled by 0.1. It gets 5 more for winnerId
        // 0 and 10 more if the match is over, so 80 points as match winner gives 8 + 5 + 10 = 23.
        float addedExp = GameFactory.Instance.GetPlayerPoints(PlayerID.One);
        SetUpRoundNumber();

        float showExp = addedExp*0.1f;
        if(winnerId == 0){
            showExp += 5;
            if(GameFactory.Instance.IsMatchOver()){
                showExp += 10;
            }
        }

        StartCoroutine(scheduledSetScore(showExp, 1.3f));
        
        levelProgressBar.PrepareProgressBar();

        // The rank panel coroutine is started and stopped by name, so a repeat call cancels a
        // pending show before a new one is scheduled.
        StopCoroutine("ShowRankChangePanel");

        if(showRankChange){
            StartCoroutine("ShowRankChangePanel", 1.5f);
        }
    }

    private IEnumerator ShowRankChangePanel(float time){

        yield return new WaitForSeconds(time);

        // The panel appears only if this screen is still visible when the delay ends.
        if(isVisible()){
            rankChangePanel.Show(rankChange, skillChange);
        }
    }

    private void SetUpRoundNumber(){

        for(int i = 0; i < roundNumber.Length; i++){
            roundNumber[i].SetActive(false);
        }

        // Button 2 is enabled only when the match is over. HandleBackPress checks that state
        // before quitting, so back does nothing between rounds.
        if(GameFactory.Instance.IsMatchOver()){
            resultObj.SetActive(true);
            roundObj.SetActive(false);

            buttons[0].gameObject.SetActive(false);
            buttons[1].gameObject.SetActive(true);

            buttons[2].leftButton = buttons[1];
            buttons[2].CreateFocusList();

            setFocusOver(buttons[1]);

            buttons[2].button.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        }else{
            resultObj.SetActive(false);
            roundObj.SetActive(true);

            buttons[0].gameObject.SetActive(true);
            buttons[1].gameObject.SetActive(false);

            buttons[2].leftButton = buttons[0];
            buttons[2].CreateFocusList();

            setFocusOver(buttons[0]);
            buttons[2].button.SetControlState(UIButton.CONTROL_STATE.DISABLED);

            // CurrentRound is used directly as an index into roundNumber.
            roundNumber[GameFactory.Instance.CurrentRound()].SetActive(true);
        }
    }

    private IEnumerator scheduledSetScore(float exp, float time){
        yield return new WaitForSeconds(time);
        levelProgressBar.Show(exp);
    }

    /// <summary>
    /// Marks every shown label whose player ID matches. Only the first PlayersCount labels are
    /// searched.
    /// </summary>
    public void SetPlayerReady(int playerId, bool state){

        for(int i = 0; i < GameFactory.Instance.PlayersCount; i++){
            if(resultPlayerLabel[i].GetPlayerID == playerId){
                resultPlayerLabel[i].SetReadyState(state);
            }
        }
    }

    /// <summary>
    /// Player ID 0 is the local player. Returns false if no shown label has it.
    /// </summary>
    public bool IsLocalPlayerReady(){
        for (int i = 0; i < GameFactory.Instance.PlayersCount; i++) {
            if (resultPlayerLabel[i].GetPlayerID == 0) {
                return resultPlayerLabel[i].IsReady;
            }
        }
        return false;
    }

    /// <summary>
    /// Treats player 0 as the winner with the rank panel suppressed inside initData, then schedules
    /// the panel itself after 0.3 seconds instead of 1.5.
    /// </summary>
    public void OnForceWin(){
        initData(0, false);
        if(isVisible()){
            StartCoroutine("ShowRankChangePanel", 0.3f);
        }
    }

    /// <summary>
    /// Shows the panel at once with the given values, without the stored changes or the visibility
    /// check the coroutine of the same name uses.
    /// </summary>
    public void ShowRankChangePanel(int rankChange, int skillChange){
        rankChangePanel.Show(rankChange, skillChange);
    }

    public void OnPlay(){
        // Disabling button 0 makes HandleSubmitPress refuse further submits between rounds until
        // initData enables it again.
        buttons[0].button.SetControlState(UIButton.CONTROL_STATE.DISABLED);

        levelProgressBar.Skip();
        SetPlayerReady(0, true);
        MultiplayerManager.Instance.OnLocalPlayerReady();
    }

    public void OnRematch(){
        levelProgressBar.Skip();
        MultiplayerManager.Instance.OnRematch();
    }

    public void OnQuit(){
        levelProgressBar.Skip();
        MultiplayerManager.Instance.LeaveLobby(true);
        GameEngine.Instance.BackFromMultiplayerOnError();
    }

    public override bool HandleFocusInDirection(Direction dir){

        // While the rank panel is up, this screen takes no navigation and reports the press as not
        // handled.
        if (rankChangePanel.IsVisible) {
            return false;
        }

        return base.HandleFocusInDirection(dir);
    }

    public override bool HandleSubmitPress(){

        if (rankChangePanel.IsVisible) {
            return false;
        }

        // Submit reaches the base only while the button for the current state is enabled.
        if(GameFactory.Instance.IsMatchOver()){
            if (buttons[1].IsControlEnabled()) {
                return base.HandleSubmitPress();
            }else{
                return false;
            }
        }else{
            if (buttons[0].IsControlEnabled()) {
                return base.HandleSubmitPress();
            }else{
                return false;
            }
        }
    }
    
    public override bool HandleBackPress(){

        if (rankChangePanel.IsVisible) {
            return false;
        }

        if (buttons[2].IsControlEnabled()) {
            base.HandleBackPress();
            OnQuit();
            return true;
        }else{
            return false;
        }
    }
}
