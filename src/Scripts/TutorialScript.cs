/*
 * Moves the player from the tutorial into play. StartChaos turns the tutorial image into a blank
 * half-transparent white panel and shows the objectives with a get-started button. GetStarted then
 * hides those, activates the listed gameplay objects and starts the timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialScript : MonoBehaviour
{
    [SerializeField] GameObject tutorialButton;
    [SerializeField] GameObject getStartedButton;
    [SerializeField] GameObject tutorialArea;
    [SerializeField] GameObject objectivesArea;
    [SerializeField] GameObject[] thingsToSetActive;
    [SerializeField] Timer time;

    public void StartChaos()
    {

        // GetComponentInChildren also matches an Image on tutorialArea itself.
        tutorialArea.GetComponentInChildren<Image>().sprite = null;
        tutorialArea.GetComponentInChildren<Image>().color = new Color(1f, 1f, 1f, 0.5f);
        tutorialButton.SetActive(false);
        getStartedButton.SetActive(true);
        objectivesArea.SetActive(true);
    }

    public void GetStarted()
    {
        objectivesArea.SetActive(false);
        getStartedButton.SetActive(false);
        tutorialArea.SetActive(false);

        foreach (GameObject thing in thingsToSetActive)
        {
            thing.SetActive(true);
        }

        time.startTimer = true;
    }
}
