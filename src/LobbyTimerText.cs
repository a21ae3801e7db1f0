/*
 * Shows a time value in two text fields, whole units and hundredths, and shows or hides their
 * parent object.
 */
using UnityEngine;

public class LobbyTimerText : MonoBehaviour {

    public ShadowText[] timerText;
    public GameObject parentObj;
    
    public void StartTimer(float value){
        parentObj.SetActive(true);

        UpdateTimer(value);
    }

    public void StopTimer(){
        parentObj.SetActive(false);
    }

    public void UpdateTimer(float value){
        timerText[0].Text = string.Format("{0:00}", Mathf.FloorToInt(value));
        // This is the fractional part times 100, floored, so 12.345 shows as 12 and 34.
        timerText[1].Text = string.Format("{0:00}", Mathf.FloorToInt((value%1f)*100f));
    }
}
