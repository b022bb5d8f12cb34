/*
 * Shows game progress as a coloured slider and handles losing. Each frame the current chaosValue
 * is pushed into the slider, and the fill colour is taken from the gradient at the slider's
 * normalized position. On a loss, EndGame shows the lose panel, stops the timer and hides the NPC
 * buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ChaosManager : MonoBehaviour
{
    /// <summary>
    /// Interactables overwrites this every frame with ten per recorded event, so amounts added
    /// through AddChaos do not last while that component runs.
    /// </summary>
    public float chaosValue = 0;
    public Slider chaosBar;
    [SerializeField] private Image fill;
    [SerializeField] private GameObject loseConditionArea;
    [SerializeField] private Gradient gradient;
    [SerializeField] private Timer time;
    [SerializeField] private GameObject[] allNPCButtons;

    public void AddChaos(float chaos)
    {
        this.chaosValue += chaos;
    }

    // Update is called once per frame
    void Update()
    {

        if (time == null)
        {
            time = FindObjectOfType<Timer>();
        }
        if (loseConditionArea == null)
        {
            loseConditionArea = FindObjectOfType<SceneActions>().loseCondition;
        }
        // Increase bar.
        chaosBar.value = chaosValue;

        fill.color = gradient.Evaluate(chaosBar.normalizedValue);
    }

    public void EndGame(bool hasWon)
    {
        if (loseConditionArea == null)
        {
            loseConditionArea = GameObject.FindGameObjectWithTag("lose");
        }
       
        // A win does nothing here beyond looking up the lose panel.
        if (!hasWon)
        {
            loseConditionArea.SetActive(true);
            time.startTimer = false;

            // Disable input.
            foreach (GameObject button in allNPCButtons)
            {
                if(button != null)
                    if (button.activeInHierarchy)
                    {
                        button.SetActive(false);
                    }

                
            }

        }
    }
}
