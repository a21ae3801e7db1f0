/*
 * One player's half of the local split-screen character picker. Left and right step currentId
 * through a ring from -1, shown as the random panel, up to charLimit, rebuilding the preview hero
 * each time. OnReady registers the choice with the player factory and asks the select screen
 * whether both sides are ready. Show resets the half to random and not ready.
 */
using UnityEngine;

public class SplitScreenFlyPreview : MonoBehaviour
{
    public PlayerID playerId;

    public GameObject readyButton;
    public GameObject readyTextObj;

    public Transform flyPreviewTransform;
    public GameObject flyPanelObj;
    public GameObject randomObj;
    public UIPanel[] buttonPanels;

    private Player currentHeroObj;

    private Vector3 heroScale = new Vector3(4f, 4f, 1f);

    private bool isReady;

    private int currentId = -1;

    private int charLimit;

    public bool IsReady
    {
        get { return isReady; }
    }

    public void Show()
    {
        readyButton.SetActive(true);
        readyTextObj.SetActive(false);
        flyPanelObj.SetActive(false);
        randomObj.SetActive(true);
        buttonPanels[0].BringIn();
        buttonPanels[1].BringIn();

        isReady = false;
        currentId = -1;
        DestroyCurrentFly();

        // Characters up to one less than the saved level are offered, e.g. level 4 allows ids 0 to
        // 3.
        charLimit = SaveManager.GetCurrentLevel() - 1;

        PlayerFactory.SetCurrentPlayerID(playerId, currentId);
    }

    public void CreateHeroObj(GameObject prefab)
    {
        if (currentHeroObj != null)
        {
            DestroyCurrentFly();
        }

        // The new hero is placed at the preview marker, parented to the marker's parent, and
        // scaled 4x.
        var go = GUIController.Instance.createUIHero(prefab, null);
        go.transform.position = flyPreviewTransform.position;
        go.transform.parent = flyPreviewTransform.parent;
        go.transform.localScale = heroScale;

        currentHeroObj = go.GetComponent<Player>();
    }

    public void DestroyCurrentFly()
    {
        if (currentHeroObj != null)
        {
            Destroy(currentHeroObj.gameObject);
        }
        currentHeroObj = null;
    }

    public bool PlayJump()
    {
        if (currentHeroObj != null)
        {
            // switchHero is cleared before the jump plays. The method returns false when the
            // random slot is showing and there is no hero.
            currentHeroObj.switchHero = false;
            currentHeroObj.playJump();
            return true;
        }

        return false;
    }

    public void OnReady()
    {
        isReady = true;
        readyButton.SetActive(false);
        readyTextObj.SetActive(true);
        buttonPanels[0].Dismiss();
        buttonPanels[1].Dismiss();

        PlayerFactory.SetCurrentPlayerID(playerId, currentId);

        SplitSelectScreen.Instance.OnReady();
    }

    public void OnNextFly()
    {
        DestroyCurrentFly();

        currentId++;

        // Stepping past charLimit wraps to -1 and shows the random panel instead of a hero. With
        // charLimit 2 the order is -1, 0, 1, 2, -1.
        if (currentId > charLimit)
        {
            currentId = -1;
            flyPanelObj.SetActive(false);
            randomObj.SetActive(true);
        }
        else
        {
            flyPanelObj.SetActive(true);
            randomObj.SetActive(false);
            CreateHeroObj(PlayerFactory.GetPlayerPrefab(currentId, playerId));
        }
    }

    public void OnPrevFly()
    {
        DestroyCurrentFly();

        currentId--;

        // Stepping back from -1 wraps to charLimit, so the last offered character comes after
        // random.
        if (currentId < -1)
        {
            currentId = charLimit;
        }

        if (currentId == -1)
        {
            flyPanelObj.SetActive(false);
            randomObj.SetActive(true);
        }
        else
        {
            flyPanelObj.SetActive(true);
            randomObj.SetActive(false);
            CreateHeroObj(PlayerFactory.GetPlayerPrefab(currentId, playerId));
        }
    }
}
