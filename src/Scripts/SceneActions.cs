/*
 * Drives scene flow each frame. It plays a random click sound, refreshes its chaos and timer
 * references, and watches for a full bar once dialogue has ended. In scene index 1 a full bar
 * shows the end screen and records the best time; in other scenes it reveals the next-scene
 * button. It also hides characters whose removal event has been reached.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using TMPro;

public class SceneActions : MonoBehaviour
{
    private ChaosManager chaos;
    [SerializeField] GameObject nextSceneButton;

    [SerializeField] GameObject[] characters;
    [SerializeField] GameObject endGame;
    public GameObject loseCondition;
    private Timer time;
    GameObject settings;

    public AudioClip[] clickSounds;

    public int currentSceneIndex;

    // Start is called before the first frame update
    void Start()
    {
        chaos = FindObjectOfType<ChaosManager>();
        time = FindObjectOfType<Timer>();

        // The settings object is found by tag and hidden at start, so it only opens through
        // OpenCloseSettings.
        if (!settings)
        {
            settings = GameObject.FindGameObjectWithTag("Settings");
        }

        if (settings.activeSelf)
        {
            settings.SetActive(false);
        }
    }

    public void Replay()
    {
        loseCondition.SetActive(false);
        //restart scene.
        if (currentSceneIndex == 1)
        {
            SceneManager.LoadScene(currentSceneIndex);
        }
        else
        {
            Restart();
        }
    }

    public void Exit()
    {
        Application.Quit();
    }

    // Update is called once per frame
    void Update()
    {
        //Play Audio On Click
        if (Input.GetMouseButtonDown(0) && FindObjectOfType<SettingsMenu>().playSFX)
        {
            int n = Random.Range(0, clickSounds.Length);
            GetComponent<AudioSource>().clip = clickSounds[n];
            GetComponent<AudioSource>().Play();
        }

        ReloadReferences();

        currentSceneIndex = SceneManager.GetActiveScene().buildIndex;

        if (!settings)
        {
            settings = GameObject.FindGameObjectWithTag("Settings");
        }

        if (currentSceneIndex == 1)
        {
            // Re-read every frame in scene 1 so RemoveCharacters sees the characters placed there.
            characters = GameObject.FindGameObjectsWithTag("Character");
        }


        //if bar filled and not speaking.
        if (chaos.chaosBar.normalizedValue == 1 && FindObjectOfType<DialogueManager>().currentDialogEnded)
        {
            // This branch runs on every frame while the bar stays full, so the scores are written
            // again each frame.
            if (currentSceneIndex == 1)
            {
                endGame.SetActive(true);

                //update scores
                StorePlayerPrefs();
                
            }
            else
            {
                DisplayNextSceneButton();
            }
        }


        if(characters.Length != 0)
            RemoveCharacters();

    }

    private void StorePlayerPrefs()
    {
        TextMeshProUGUI timeText = GameObject.FindGameObjectWithTag("thisTime").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI highTimeText = GameObject.FindGameObjectWithTag("highTime").GetComponent<TextMeshProUGUI>();
        timeText.text = time.displayTime;

        // When no high score is stored yet, the current time becomes it.
        if(PlayerPrefs.GetString("highscore") == "")
        {
            PlayerPrefs.SetString("highscore", timeText.text);
        }


        // Times are zero-padded mm:ss text, so text order follows time order while minutes stay
        // two digits. A stored value that sorts after the new one is replaced, so lower is better:
        // a stored 03:10 against a new 02:45 keeps 02:45.
        if (PlayerPrefs.GetString("highscore").CompareTo(timeText.text) > 0)
        {
            PlayerPrefs.SetString("highscore", timeText.text);
            PlayerPrefs.Save();
        }
        highTimeText.text = PlayerPrefs.GetString("highscore");
        
    }

    private void ReloadReferences()
    {
        if (chaos == null)
        {
            chaos = FindObjectOfType<ChaosManager>();
        }
        if (time == null)
        {
            time = FindObjectOfType<Timer>();
        }

    }

    private void RemoveCharacters()
    {

        // A character is hidden once the event count equals its NPC's removeAfterEvent and no
        // dialogue is running. For example, removeAfterEvent 2 hides it after the second event's
        // conversation ends.
        int events = FindObjectOfType<Interactables>().events.Count;

        foreach(GameObject character in characters)
        {
            if (character.activeInHierarchy)
            {
                NPC npc = character.GetComponent<DialogueTrigger>().speaker;
                if (events == npc.removeAfterEvent && FindObjectOfType<DialogueManager>().currentDialogEnded)
                {
                    character.SetActive(false);
                }
            }
            
        }
        
    }

    public void DisplayNextSceneButton()
    {
        nextSceneButton.SetActive(true);
    }

    public void LoadNextScene()
    {
        //Load Next Scene
        SceneManager.LoadScene(currentSceneIndex + 1);

    }

    public void Restart()
    {
        endGame.SetActive(false);
        loseCondition.SetActive(false);
        // The timer is marked to survive scene loads, so it and the object named SceneManager are
        // destroyed explicitly before scene 0 loads.
        Destroy(GameObject.Find("SceneManager"));
        Destroy(time.gameObject);
        SceneManager.LoadScene(0);

    }
    public void OpenCloseSettings()
    {
        if (!settings.activeSelf)
        {
            settings.SetActive(true);
        }
        else
        {
            settings.SetActive(false);
        }
    }
}
