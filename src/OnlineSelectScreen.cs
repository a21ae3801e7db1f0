/*
 * Online character selection. OnlineSelectScreen, reached through the static Instance, holds one
 * OnlinePlayerPanel per lobby slot and a 4 by 4 grid of fly items. Panel 0 is the local player.
 * Selecting an unlocked item rebuilds the local preview and records the choice in PlayerFactory,
 * and public methods update single slots by player ID. The local player becoming ready is reported
 * to MultiplayerManager. Back leaves the lobby and returns to the multiplayer menu after a 0.3
 * second blackout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One slot's panel. It holds the hero preview, chooses which of the ready, play now and not ready
/// controls are visible, and keeps the slot's ready flag. Slots with playerId above zero start not
/// ready and looking for an opponent, while slot 0 starts with character 0.
/// </summary>
public class OnlinePlayerPanel : MonoBehaviour {

    public PlayerID playerId;

    public GameObject readyButton;
    public GameObject playNowButton;
    public GameObject notReadyButton;
    public GameObject lookingForLabel;
    public GameObject readyLabel;

    public Transform flyPreviewTransform;
    private Player currentHeroObj;

    /// <summary>
    /// The character index shown in this slot, or -1 after Initialize for a slot that has no
    /// character yet.
    /// </summary>
    private int currentId;

    private bool isReady;

    public ShadowText lookingText;

    public AudioSource thisAudioSource;

    /// <summary>
    /// Scale applied to every preview hero.
    /// </summary>
    private Vector3 heroScale = new Vector3(4f, 4f, 1f);
    public int CurrentID{
        get{ return currentId; }
    }

    public bool IsReady{
        get{return isReady;}
    }

    public void PlaySound(AudioClip clip){
        if(GameEngine.isSFXOn){
            thisAudioSource.clip = clip;
            thisAudioSource.Play();
        }
    }

    public void Initialize(){

        // Resets the slot to no character and no preview before the slot-specific setup. Only slot
        // 0 then picks character 0.
        currentId = -1;
        DestroyCurrentFly();
        readyLabel.SetActive(false);

        if((int)playerId > 0){
            readyButton.SetActive(false);
            playNowButton.SetActive(false);
            notReadyButton.SetActive(true);
            lookingForLabel.SetActive(true);
        }else{
            readyButton.SetActive(true);
            playNowButton.SetActive(false);
            notReadyButton.SetActive(false);
            lookingForLabel.SetActive(false);

            currentId = 0;
            PlayerFactory.SetCurrentPlayerID(PlayerID.One, 0);
            CreateHeroObj(PlayerFactory.GetPlayerPrefab(currentId, playerId));
        }
    }

    public void OnHide(){
        isReady = false;
    }

    public void UpdateLookingForState(bool state, bool isWaiting){
        lookingForLabel.SetActive(state);

        if(isWaiting){
            lookingText.Text = "WAITING" + "\n" + "FOR" + "\n" + "OPPONENT";
        }else{
            lookingText.Text = "LOOKING" + "\n" + "FOR" + "\n" + "OPPONENT";
        }
    }

    public void CreateHeroObj(GameObject prefab){

        // Each slot has a single preview, so an old one is destroyed before the new hero is
        // placed.
        if(currentHeroObj != null){
            DestroyCurrentFly();
        }

        GameObject obj = GUIController.Instance.createUIHero(prefab, null);
        obj.transform.position = flyPreviewTransform.position;
        // Assigning the parent after the position keeps the world position, so the hero stays on
        // the preview spot.
        obj.transform.parent = flyPreviewTransform.parent;
        obj.transform.localScale = heroScale;
        currentHeroObj = obj.GetComponent<Player>();
    }

    public void DestroyCurrentFly(){

        if (currentHeroObj != null) {
            Destroy(currentHeroObj.gameObject);
        }
        // Cleared even when already null, so later calls see no preview.
        currentHeroObj = null;
    }

    /// <summary>
    /// Returns whether there was a preview to animate.
    /// </summary>
    public bool PlayJump(){

        if (currentHeroObj != null) {
            currentHeroObj.switchHero = false;
            currentHeroObj.playJump();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Ready hides all three buttons and shows the label. Not ready restores the slot's starting
    /// layout, except that slot 0 does not change notReadyButton.
    /// </summary>
    public void SetReadyState(bool state){
        isReady = state;

        if(state){
            readyLabel.SetActive(true);
            readyButton.SetActive(false);
            playNowButton.SetActive(false);
            notReadyButton.SetActive(false);
        }else{
            readyLabel.SetActive(false);
            if((int)playerId > 0){
                readyButton.SetActive(false);
                playNowButton.SetActive(false);
                notReadyButton.SetActive(true);
            }else{
                readyButton.SetActive(true);
                playNowButton.SetActive(false);
            }
        }
    }

    public void SetPlayNowState(bool state){
        playNowButton.SetActive(state);
    }

    public bool InPlayNowActive(){
        // Reads activeInHierarchy, so this is false if a parent is inactive, even when the button
        // itself is set active.
        return playNowButton.activeInHierarchy;
    }

    /// <summary>
    /// Picking a character clears the looking label, rebuilds the preview and stores this slot's
    /// choice in PlayerFactory.
    /// </summary>
    public void UpdateCharID(int charId){

        lookingForLabel.SetActive(false);

        currentId = charId;
        CreateHeroObj(PlayerFactory.GetPlayerPrefab(currentId, playerId));

        PlayerFactory.SetCurrentPlayerID(playerId, currentId);
    }

    public void OnReady(){
        OnlineSelectScreen.Instance.SetReadyState(playerId, true);
    }

    public void OnPlayNow(){
        OnlineSelectScreen.Instance.OnPlayNow();
    }
}

public class OnlineSelectScreen : GameScreen {

    public static OnlineSelectScreen Instance;

    public OnlinePlayerPanel[] playerPanel;

    /// <summary>
    /// Used as a 4 by 4 grid indexed row by row, with index = row * 4 + column.
    /// </summary>
    public List<FlySelectionItem> flyItems;
    
    public LevelProgressBar levelProgressBar;

    void Awake(){
        Instance = this;
    }

    public override void show(){
        base.show();

        // Items are shown before their focus links are built. Player one is reset to character 0
        // before the panels initialize, which matches the focus mark set on flyItems[0] below.
        SetUpFlyItems();
        UpdateItemsConnections();

        levelProgressBar.PrepareProgressBar();
        
        PlayerFactory.SetCurrentPlayerID(PlayerID.One, 0);
        
        for(int i = 0; i < playerPanel.Length; i++){
            playerPanel[i].Initialize();
            // Every slot starts with a red, not ready border.
            AvatarsManager.Instance.SetAvatarBorderColor(i, BorderColorType.Red);
        }

        flyItems[0].SetFocusState(true);

        AvatarsManager.Instance.HideOtherAvatars();

        // MultiplayerManager is told last, after every slot is reset.
        MultiplayerManager.Instance.OnOnlineSelectScreenShow();
    }

    /// <summary>
    /// Clears each slot's ready flag. Initialize on the next show does not reset that flag.
    /// </summary>
    public override void hide(bool hideNow = false) {
        base.hide(hideNow);

        for (int i = 0; i < playerPanel.Length; i++) {
            playerPanel[i].OnHide();
        }
    }

    private void SetUpFlyItems(){
        for(int i = 0; i < flyItems.Count; i++){
            flyItems[i].Show(i);
        }
    }

    /// <summary>
    /// Links the grid for directional focus. For example, index 5 (row 1, column 1) gets left 4,
    /// right 6, up 1 and down 9. Column 0 points left to button 0 and the bottom row points down to
    /// button 1. Edges with no rule keep whatever links they already had.
    /// </summary>
    private void UpdateItemsConnections(){

        for (int i = 0; i < 4; i++) {
            for (int j = 0; j < 4; j++) {

                int realIndex = i*4 + j;

                if(j > 0){
                    flyItems[realIndex].focusedButton.leftButton = flyItems[realIndex - 1].focusedButton;
                }else {
                    flyItems[realIndex].focusedButton.leftButton = buttons[0];
                }

                if(j < 3){
                    flyItems[realIndex].focusedButton.rightButton = flyItems[realIndex + 1].focusedButton;
                }

                if(i > 0){
                    flyItems[realIndex].focusedButton.upButton = flyItems[realIndex - 4].focusedButton;
                }

                if(i < 3){
                    flyItems[realIndex].focusedButton.downButton = flyItems[realIndex + 4].focusedButton;
                }else{
                    flyItems[realIndex].focusedButton.downButton = buttons[1];
                }
                flyItems[realIndex].focusedButton.CreateFocusList();
            }
        }
    }
    
    /// <summary>
    /// A departed member's slot goes back to looking for an opponent, loses its preview and is
    /// marked not ready.
    /// </summary>
    public void OnMemberLeft(int playerId){
        // false selects the LOOKING FOR OPPONENT text.
        UpdateLookingForState(playerId, true, false);
        ResetPlayerCharID(playerId);
        SetReadyState((PlayerID)playerId, false);
    }

    public void UpdateLookingForState(int playerId, bool state, bool isLooking){
        playerPanel[playerId].UpdateLookingForState(state, isLooking);
    }

    public void SetReadyState(PlayerID playerId, bool state){
        int playerNumber = (int)playerId;
        
        playerPanel[playerNumber].SetReadyState(state);

        if(isVisible()){
            // Green and Red borders are used for ready and not ready, and only while this screen is
            // shown.
            AvatarsManager.Instance.SetAvatarBorderColor(playerNumber, state ? BorderColorType.Green : BorderColorType.Red);
        }

        // Only the local slot becoming ready is reported; remote updates and un-readying are not.
        if(playerId == PlayerID.One && state){
            MultiplayerManager.Instance.OnLocalPlayerReady();
        }
    }

    public bool IsLocalPlayerReady(){
        return playerPanel[0].IsReady;
    }

    public bool IsPlayerReady(int playerId){
        return playerPanel[playerId].IsReady;
    }

    //handle play now state
    public void SetPlayNowState(bool state){

        // Once play now is visible, later calls do nothing, including calls that would hide it.
        if(playerPanel[0].InPlayNowActive()){
            return;
        }

        playerPanel[0].SetPlayNowState(state);

        // When state is true, the first column's left links and button 1's left link go to button
        // 2, otherwise to button 0. In both cases button 2 is disabled and focus moves to button 3
        // until SetPlayNowEnabledState enables it.
        FocusedButton replaceBtn = buttons[2];
        if(!state){
            replaceBtn = buttons[0];
        }

        buttons[2].button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        setFocusOver(buttons[3]);

        for(int i = 0; i < 4; i++){
            // The first item of row i: 0, 4, 8 and 12.
            int realIndex = i*4 + 0;
            flyItems[realIndex].focusedButton.leftButton = replaceBtn;
            flyItems[realIndex].focusedButton.CreateFocusList();
        }

        buttons[1].leftButton = replaceBtn;
        buttons[1].CreateFocusList();
    }

    public void SetPlayNowEnabledState(bool state){
        if(state){
            buttons[2].button.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        }else{
            buttons[2].button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        }
    }

    public void OnFlyItemSelected(FlySelectionItem item){

        // Ignored once the local player is ready. Selecting the current item again does nothing;
        // otherwise the focus mark moves from the old index to the new one.
        if(!playerPanel[0].IsReady){

            if(item.IsUnlocked){
                // The item's list position is its character ID, matching SetUpFlyItems, which
                // shows item i with index i.
                int index = flyItems.IndexOf(item);

                if(playerPanel[0].CurrentID == index){
                    return;
                }

                flyItems[playerPanel[0].CurrentID].SetFocusState(false);

                playerPanel[0].UpdateCharID(index);

                flyItems[index].SetFocusState(true);

            }else{
                item.PlayLockedAnimation();
            }
        }
    }

    public void UpdatePlayerCharID(int playerId, int charId){
        playerPanel[playerId].UpdateCharID(charId);
    }

    public void ResetPlayerCharID(int playerId){
        playerPanel[playerId].DestroyCurrentFly();
    }

    public void OnPlayNow(){
        // Button 2 is disabled before MultiplayerManager is told.
        SetPlayNowEnabledState(false);
        MultiplayerManager.Instance.OnPlayNow();
    }

    public void OnBack(){
        GUIController.Instance.showBlack(0, 0.3f);
        StartCoroutine(DelayMenu());
    }

    private IEnumerator DelayMenu() {
        // The lobby is left at once, before the 0.3 second black fade ends. The menu, focus and
        // panels are restored afterwards.
        MultiplayerManager.Instance.LeaveLobby(true);
        yield return new WaitForSeconds(0.3f);
        AvatarsManager.Instance.HideOtherAvatars();
        GUIController.Instance.showState(ScreenType.MULTI_MENU_SCREEN, true);
        GUIController.Instance.ChangeFocusInCurrentScreen(3);
        GUIController.Instance.logoPanel.BringIn();
        GUIController.Instance.statsButtonsPanel.BringIn();
    }

    /// <summary>
    /// True if at least one slot had a preview to animate. Every slot is tried, not only the first.
    /// </summary>
    public bool PlayJump(){
        int count = 0;

        for(int i = 0; i < playerPanel.Length; i++){
            if(playerPanel[i].PlayJump()){
                count++;
            }
        }

        return count > 0;
    }

    public void PlaySound(int playerId, AudioClip clip){
        playerPanel[playerId].PlaySound(clip);
    }

    public override bool HandleBackPress(){
        base.HandleBackPress();
        OnBack();
        return true;
    }
}
