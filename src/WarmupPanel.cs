/*
 * Pre-round overlay that shows a round number and then a countdown. The next-round sequence shows
 * the round for 1 s, steps counts 0, 1 and 2 countdownTime apart, then shows index 3 as GO. It
 * calls the callback with 0 when counting starts and with 1 at GO, then dismisses the overlay
 * after goTime. Hide stops any running sequence and dismisses all panels.
 */
using UnityEngine;
using System.Collections;

public class WarmupPanel : MonoBehaviour
{
    public GameObject[] countNumbers;
    public GameObject[] roundNumbers;

    public UIPanel thisPanel;
    public UIPanel counterPanel;
    public UIPanel roundPanel;
    public UIPanel blackPanel;

    public AudioClip countClip;
    public AudioClip goClip;
    public AudioSource audioSource;

    public float countdownTime = 1.0f;
    public float goTime = 0.5f;

    public enum State
    {
        RoundVisible,
        Countdown,
        GO,
        Hidden
    };

    private State state = State.Hidden;

    void Start()
    {
        SetState(State.Hidden, 0);
    }

    public void PlaySfx(bool count)
    {
        if (GameEngine.isSFXOn)
        {
            if (count)
            {
                audioSource.clip = countClip;
            }
            else
            {
                audioSource.clip = goClip;
            }

            audioSource.Play();
        }
    }

    public void HideAllRounds()
    {
        for (int i = 0; i < roundNumbers.Length; i++)
        {
            roundNumbers[i].SetActive(false);
        }
    }

    public void HideAllCounts()
    {
        for (int i = 0; i < countNumbers.Length; i++)
        {
            countNumbers[i].SetActive(false);
        }
    }

    public void ShowRoundNumber(int value)
    {
        roundNumbers[value].SetActive(true);
    }

    /// <summary>
    /// Only the previous count object is switched off, so values must rise by one from 0. For
    /// example, 3 hides index 2 and shows index 3, so countNumbers needs at least four entries.
    /// </summary>
    public void ShowCountdonwNumber(int value)
    {
        if (value > 0)
        {
            countNumbers[value - 1].SetActive(false);
        }

        countNumbers[value].SetActive(true);
    }

    public void SetState(State state, int val = 0)
    {
        // Only the countdown and GO states play a sound, and Hidden changes nothing on screen.
        switch (state)
        {
            case State.RoundVisible:
                ShowRoundNumber(val);
                break;
            case State.Countdown:
                PlaySfx(true);
                ShowCountdonwNumber(val);
                break;
            case State.GO:
                PlaySfx(false);
                ShowCountdonwNumber(val);
                break;
            case State.Hidden:
                break;
        }
    }

    public void Hide()
    {
        // Coroutines are stopped first so a running sequence cannot bring panels back after they
        // are dismissed here.
        StopAllCoroutines();
        counterPanel.Dismiss();
        roundPanel.Dismiss();
        thisPanel.Dismiss();
        SetState(State.Hidden, 0);
    }

    /// <summary>
    /// Shows the round number without starting the countdown or any timed steps.
    /// </summary>
    public void ShowWarmup(int round)
    {
        thisPanel.BringIn();
        HideAllRounds();
        HideAllCounts();
        blackPanel.BringIn();
        SetState(State.RoundVisible, round);
        roundPanel.BringIn();
    }

    public void PlayNextRound(int round, System.Action<int> onWarmupFinished)
    {
        thisPanel.BringIn();
        StartCoroutine(PlayNextRoundCoroutine(round, onWarmupFinished));
    }

    public void ShowRound(int round)
    {
        HideAllRounds();
        HideAllCounts();
        SetState(State.RoundVisible, round);
        roundPanel.BringIn();
    }

    protected IEnumerator PlayNextRoundCoroutine(int round, System.Action<int> onWarmupFinished)
    {
        HideAllRounds();
        HideAllCounts();
        blackPanel.BringIn();
        SetState(State.RoundVisible, round);
        roundPanel.BringIn();
        yield return new WaitForSeconds(1.0f);
        roundPanel.Dismiss();
        yield return new WaitForSeconds(0.3f);
        counterPanel.BringIn();

        //counter
        SetState(State.Countdown, 0);
        // The callback gets 0 when the first count appears and 1 when GO appears, not when the
        // overlay finishes hiding.
        onWarmupFinished(0);
        yield return new WaitForSeconds(countdownTime);
        SetState(State.Countdown, 1);
        yield return new WaitForSeconds(countdownTime);
        SetState(State.Countdown, 2);
        yield return new WaitForSeconds(countdownTime);
        SetState(State.GO, 3);
        onWarmupFinished(1);
        yield return new WaitForSeconds(goTime);

        // Total run time is 1 + 0.3 + 3 × countdownTime + goTime + 0.3 s, e.g. 5.1 s with the
        // defaults of 1 and 0.5.
        counterPanel.Dismiss();
        blackPanel.Dismiss();
        yield return new WaitForSeconds(0.3f);
        SetState(State.Hidden, 0);
    }
}
