/*
 * Shows the level-start popup for a selected map level. It fills in the level title, the play
 * button's cost text, the three medal targets (greyed where not reached) and the best score, then
 * fits and centres the bubble. TryPlay asks to pay the energy cost from GetPlayCost. On success,
 * Play closes the popup, starts the level through the selector and sends an analytics event with
 * the level's display index.
 */
using UnityEngine;
using TMPro;

public class StartLevelPopup : MonoBehaviour
{
    public TextMeshPro playButtonText;
    public TextMeshPro bestScore;
    public TextMeshPro bestScoreTitle;
    public TextMeshPro medal1Score;
    public TextMeshPro medal2Score;
    public TextMeshPro medal3Score;
    public Renderer medal1;
    public Renderer medal2;
    public Renderer medal3;
    public Shader greyShader;
    public TextMeshPro levelTitle;
    public StretchyBubbleBackground background;
    public GameObject dismissButton;

    LevelDefinition levelDefinition;
    MapLevelSelector selector;
    int levelIndex;

    /// <summary>
    /// Called only from Show, on the instance the popup manager has just created. The selector is
    /// kept so that Play can start the level later.
    /// </summary>
    void ShowPopup(MapLevelSelector level)
    {
        selector = level;

        levelDefinition = level.levelDefinition;
        levelIndex = levelDefinition.displayIndex;

        levelTitle.text = levelDefinition.GetLocalisedLevelName();
        levelTitle.ForceMeshUpdate();

        int playCost = GetPlayCost();

        // The label shows the game-changer icon when that is unlocked, otherwise the energy cost
        // when above zero, otherwise no cost.
        if (GameChanger.IsUnlocked())
        {
            playButtonText.text = LocalisationManager.GetLocalisedString("ID_PLAY_LEVEL_BUTTON", "ID_ICON_GAME_CHANGER");
        }
        else if (playCost > 0)
        {
            playButtonText.text = LocalisationManager.GetLocalisedString("ID_PLAY_LEVEL_BUTTON", VirtualCurrencyManager.GetCurrencyIconValue(StatID.CurrencyEnergy, playCost));
        }
        else
        {
            playButtonText.text = LocalisationManager.GetLocalisedString("ID_PLAY_LEVEL_BUTTON", "");
        }

        medal1Score.text = levelDefinition.targetScore1.ToString();
        medal2Score.text = levelDefinition.targetScore2.ToString();
        medal3Score.text = levelDefinition.targetScore3.ToString();

        // Reading Renderer.material gives each renderer its own material copy, so greying one
        // medal does not affect the shared material.
        if (!levelDefinition.TargetScore1Complete)
        {
            medal1.material.shader = greyShader;
        }

        if (!levelDefinition.TargetScore2Complete)
        {
            medal2.material.shader = greyShader;
        }

        if (!levelDefinition.TargetScore3Complete)
        {
            medal3.material.shader = greyShader;
        }

        bestScoreTitle.text = LocalisationManager.GetLocalisedString("ID_HIGHSCORE_MISSION");

        if (levelDefinition.IsComplete)
        {
            bestScore.text = levelDefinition.GetHighScore().ToString();
        }
        else
        {
            bestScore.text = "---";
        }

        // The text meshes are rebuilt first, so their sizes are current when the bubble is fitted
        // to its content.
        bestScore.ForceMeshUpdate();
        bestScoreTitle.ForceMeshUpdate();

        background.MakeBubbleFitContent();
        GenericPopup.CenterPopup(gameObject, background, dismissButton, 1, levelTitle.gameObject);

    }

    public void Dismiss()
    {
        UIPopupMananger.Dismiss(this, UIMenuManager.TransitionType.Forward);
    }

    /// <summary>
    /// Runs as the purchase callback. The coroutine is started on the selector, because this popup
    /// is being dismissed. When success is false, nothing happens.
    /// </summary>
    public void Play(bool success, string error)
    {
        if (success )
        {
            
                Dismiss();
                selector.StartCoroutine(selector.StartLevel());
            Debug.Log("Index:" + levelIndex);
            Syvovio.GDT.GDTYodo1SDK.Instance.Analyze("enterLevel", "index", levelIndex.ToString());


        }
    }

    [SerializeField] int levelStartCost = 1;
    [SerializeField] int levelEnergyCostMax = 10;
    /// <summary>
    /// The cost is 0 when the game changer is unlocked or energy mode is off. A completed level
    /// costs levelStartCost. An uncompleted level costs its own energy cost, capped; for example, a
    /// cost of 15 with a cap of 10 gives 10.
    /// </summary>
    int GetPlayCost()
    {
        if (GameChanger.IsUnlocked())
        {
            return 0;
        }

        if (EnergyManager.EnergyMode == EnergyMode.NoEnergy)
            return 0;
        int currentCost = levelStartCost;
        if (!levelDefinition.IsComplete)
            currentCost = Mathf.Min(levelDefinition.levelEnergyCost, levelEnergyCostMax);
        return currentCost;
    }

    /// <summary>
    /// The cost is worked out again here, at purchase time, rather than taken from the label.
    /// </summary>
    public void TryPlay()
    {
        VirtualCurrencyManager.TryPurchaseWithVirtualCurrency(StatID.CurrencyEnergy, GetPlayCost(), "Play_" + levelDefinition.levelNameId, LocalisationManager.GetLocalisedString("ID_PURCHASE_PLAY_INFO", levelDefinition.GetLocalisedLevelName()), Play, true, "startLevelEnergy", true);
    }

    public static void Show(MapLevelSelector level)
    {
        UIPopupMananger.ShowPopup<StartLevelPopup>("StartLevelPopup", UIMenuManager.StackOptions.Push).ShowPopup(level);
    }
}
