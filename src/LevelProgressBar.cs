/*
 * Shows the player's level on a bar and animates newly earned experience into it.
 * PrepareProgressBar draws the stored state. Show starts a count that Update advances each frame,
 * and Skip jumps straight to the saved result. The earned experience is saved at the start of the
 * animation, so Update's end case and Skip read the new totals while the bar still shows the old
 * value. The sprite at the current level's index in nextItemSprites is shown next to the label of
 * the next level.
 */
using UnityEngine;

public class LevelProgressBar : MonoBehaviour{

    public UIProgressBar progressBar;

    public GameObject[] nextItemSprites;
	public TextMesh nextLevelText;
    public ShadowText currentLevelText;

    /// <summary>
    /// True while Update is animating. It is cleared when the full gain is counted, when the
    /// maximum level is reached, or when Skip is called.
    /// </summary>
    private bool isCounting;

    /// <summary>
    /// startExp counts up toward endExp. Only their difference decides when the animation stops.
    /// </summary>
    private float startExp;
    private float endExp;

    /// <summary>
    /// currExp is experience within the level the bar shows. shownLevel is that level, which can
    /// lag behind the saved level during the animation.
    /// </summary>
    private float currExp;
    private int shownLevel;

    private float expSpeed = 40f;
		
	public void Show(float exp){
        int curLevel = SaveManager.GetCurrentLevel();

        // At the maximum level nothing animates, because PrepareProgressBar has already filled the
        // bar.
        if (curLevel < SaveManager.MaxLevel) {
            AnimateProgressBar(exp);
        }
    }

    public void PrepareProgressBar(){
        isCounting = false;

        // The length checks let a bar with no item sprites still show its value and level text.
        if(nextItemSprites.Length > 0){
            for (int i = 0; i < nextItemSprites.Length; i++) {
                nextItemSprites[i].SetActive(false);
            }
        }
        
        int curLevel = SaveManager.GetCurrentLevel();
        if (currentLevelText != null){
            currentLevelText.Text = string.Format("LEVEL {0}", curLevel);
        }
        
        if (curLevel < SaveManager.MaxLevel) {
            progressBar.Value = SaveManager.GetLevelProgress();
            if(nextItemSprites.Length > 0){
                nextItemSprites[curLevel].SetActive(true);
                nextLevelText.text = string.Format("LVL{0}", curLevel + 1);
            }
        }else{
            progressBar.Value = 1f;
            if(nextItemSprites.Length > 0){
                nextLevelText.text = "MAX";
            }
        }
    }

    private void AnimateProgressBar(float exp){

        isCounting = true;

        startExp = SaveManager.GetFloatValue(FloatKeys.Experience, 0f);
        endExp = startExp + exp;

        // The speed scales with the gain, so every animation lasts about half a second. For
        // example, a gain of 10 gives a speed of 50 * 10 / 25 = 20 per second, and 10 / 20 = 0.5
        // seconds.
        expSpeed = 50 * ((endExp - startExp) / 25f);
            
        progressBar.Value = SaveManager.GetLevelProgress();
        // Converts the fractional progress back into experience within the level. For example, 0.4
        // with 100 per level gives 40.
        currExp = progressBar.Value * SaveManager.ExperiencePerLevel;
        shownLevel = SaveManager.GetCurrentLevel();
        // This is saved before any frame animates, so GetLevelProgress and GetCurrentLevel
        // afterwards return the values after the gain.
        SaveManager.SetFloatValue(FloatKeys.Experience, SaveManager.GetFloatValue(FloatKeys.Experience, 0f) + exp);
    }
	
    public void Skip(){
        if(isCounting){
            isCounting = false;

            //вывести прогресс бар на свое место
            progressBar.Value = SaveManager.GetLevelProgress();
            
            for (int i = 0; i < nextItemSprites.Length; i++) {
                nextItemSprites[i].SetActive(false);
            }
            
            int curLevel = SaveManager.GetCurrentLevel();
            if (curLevel < SaveManager.MaxLevel) {
                nextItemSprites[curLevel].SetActive(true);
                nextLevelText.text = string.Format("LVL{0}", curLevel + 1);
            }else{
                progressBar.Value = 1f;
                nextLevelText.text = "MAX";
            }
        }
    }

    private void Update(){
        if (isCounting) {
            float addedExp = Time.deltaTime*expSpeed;

            currExp += addedExp;
            startExp += addedExp;

            // Once the whole gain is counted, the bar snaps to the saved progress instead of the
            // accumulated float.
            if (startExp >= endExp) {
                progressBar.Value = SaveManager.GetLevelProgress();
                isCounting = false;
            } else {
                progressBar.Value = currExp / SaveManager.ExperiencePerLevel;
                
                // Crossing a level boundary carries the remainder into the next level. For
                // example, 105 with 100 per level becomes 5. A value of exactly 100 does not roll
                // over.
                if (currExp > SaveManager.ExperiencePerLevel) {
                    currExp -= SaveManager.ExperiencePerLevel;
                    int curLevel = ++shownLevel;

                    // curLevel is the level the bar has just reached, so curLevel - 1 is the item
                    // that was just unlocked.
                    nextItemSprites[curLevel - 1].SetActive(false);

                    // At the maximum level, counting stops early and the bar keeps its current
                    // value.
                    if (curLevel < SaveManager.MaxLevel) {
                        nextItemSprites[curLevel].SetActive(true);
                        nextLevelText.text = string.Format("LVL{0}", curLevel + 1);
                    } else {
                        isCounting = false;
                        nextLevelText.text = "MAX";
                    }
                }
            }
        }
    }
}
