/*
 * Counts elapsed play time while startTimer is set and shows it as mm:ss. It survives scene loads
 * and finds its label and the chaos manager lazily. It stops when the chaos bar is full and starts
 * when the bar is empty in scene index 1.
 */
using UnityEngine;
using TMPro;

public class Timer : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI timerText;
    public float currentTime;
    public bool startTimer;
    public string displayTime;
    private ChaosManager chaos;

    private void Awake()
    {
        DontDestroyOnLoad(this);
    }

    private void Start()
    {
        currentTime = 0;
    }

    private void Update()
    {
        if(chaos == null)
        {
            chaos = FindObjectOfType<ChaosManager>();
        }

        if(timerText == null)
        {
            timerText = GameObject.FindGameObjectWithTag("timer").GetComponent<TextMeshProUGUI>();
        }
        
        if (startTimer)
        {
            currentTime += Time.deltaTime;
            UpdateTimerText(this.currentTime);

        }

        // Checked every frame, so a full bar overrides any start request.
        if(chaos.chaosBar.normalizedValue == 1f)
        {
            startTimer = false;
        }
        else if ((chaos.chaosBar.normalizedValue == 0f) && (FindObjectOfType<SceneActions>().currentSceneIndex == 1))
        {
            startTimer = true;
        }
    }

    void UpdateTimerText(float time)
    {
        // Whole minutes and seconds are zero-padded to two digits, so 125.4 seconds gives 02:05.
        float minutes = Mathf.FloorToInt(time / 60);
        float seconds = Mathf.FloorToInt(time % 60);

        displayTime = (minutes >= 10 ? minutes.ToString() : "0" + minutes.ToString()) + ":" + (seconds >= 10 ? seconds.ToString() : "0" + seconds.ToString());

        timerText.text = displayTime;
    }


}
