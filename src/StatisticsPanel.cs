/*
 * Statistics screen that fills local and global value labels by StatisticID, matched to each label
 * array by index. Every show resets the labels to a placeholder, waits 0.3 s, then requests global
 * stats from the platform and fills both arrays if the request succeeds. Hiding stops a pending
 * refresh, and Back returns to the main screen with focus on entry 5.
 */
using System.Collections;
using UnityEngine;

public class StatisticsPanel : GameScreen
{
    public const string CLEAR_LABEL = "---";

    public ShadowText[] localStats;
    public ShadowText[] globalStats;
    public FocusedButton statsButton;

    private void Start()
    {
        ClearStatsLabels();
    }

    public override void show()
    {
        base.show();

        // The stats button's left and up neighbours are set to the first screen button before its
        // focus list is rebuilt.
        statsButton.leftButton = buttons[0];
        statsButton.upButton = buttons[0];
        statsButton.CreateFocusList();

        // Stopping by name first keeps only one refresh running when show is called again. The
        // name works because the coroutine is also started by name.
        StopCoroutine("RefreshDelay");
        StartCoroutine("RefreshDelay");
    }

    public override void hide(bool hideNow = false)
    {
        base.hide(hideNow);
        StopCoroutine("RefreshDelay");
    }

    private IEnumerator RefreshDelay()
    {
        ClearStatsLabels();
        yield return new WaitForSeconds(0.3f);
        RefreshStats();
    }

    public void ClearStatsLabels()
    {
        for (int i = 0; i < localStats.Length; i++)
        {
            localStats[i].Text = CLEAR_LABEL;
        }
        for (int i = 0; i < globalStats.Length; i++)
        {
            globalStats[i].Text = CLEAR_LABEL;
        }
    }

    public void RefreshStats()
    {
        Platform.Current.RequestGlobalStats(OnStatsReceived);
    }

    private void OnStatsReceived(bool status)
    {
        // On failure the labels keep their placeholder text.
        if (!status)
        {
            Debug.LogWarning("Global stats recieve failure");
            return;
        }

        for (int i = 0; i < localStats.Length; i++)
        {
            localStats[i].Text = Platform.Current.GetIntUserStat((StatisticID)i).ToString();
        }

        for (int i = 0; i < globalStats.Length; i++)
        {
            globalStats[i].Text = Platform.Current.GetIntGloblStat((StatisticID)i).ToString();
        }
    }

    public void OnBack()
    {
        StartCoroutine(DelayMenu());
    }

    private IEnumerator DelayMenu()
    {
        GUIController.Instance.HideCurrentScreen(false);

        yield return new WaitForSeconds(0.3f);

        GUIController.Instance.showState(ScreenType.MAIN_SCREEN, false);
        GUIController.Instance.ChangeFocusInCurrentScreen(5);
    }

    public override bool HandleBackPress()
    {
        base.HandleBackPress();
        OnBack();
        return true;
    }
}
