using UnityEngine;

/// <summary>
/// The adventure's start, failed and completed panel; its buttons send their clicks to GameController:
/// Play and Next to AdventuresPlayClicked, Retry to RestartPressed, Home to HomePressed.
/// </summary>
public class AdventuresPanel : MonoBehaviour
{
    public UILabel titleLabel;
    public UILabel headingLabel;
    public UILabel descriptionLabel;
    public GameObject[] starSprites;
    public GameObject playButton;
    public GameObject nextButton;
    public GameObject retryButton;
    public GameObject homeButton;

    /// <summary>
    /// Shows that many stars; -1 (none won yet) and 0 show none.
    /// </summary>
    public void Init(Constants.AdventuresPanelType type, string title, string heading, string description, int stars)
    {
        gameObject.SetActive(true);
        titleLabel.text = title;
        headingLabel.text = heading;
        descriptionLabel.text = description;
        for (int i = 0; i < starSprites.Length; i++)
        {
            starSprites[i].SetActive(i < stars);
        }
        playButton.SetActive(type == Constants.AdventuresPanelType.kAdventuresPanelStart);
        nextButton.SetActive(type == Constants.AdventuresPanelType.kAdventuresPanelCompleted);
        retryButton.SetActive(type == Constants.AdventuresPanelType.kAdventuresPanelFailed);
        homeButton.SetActive(true);
    }
}
