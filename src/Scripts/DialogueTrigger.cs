/*
 * Starts a conversation with its NPC when triggered and plays its sound if effects are on. The
 * count of recorded events decides the branch: with exactly one event, the Cafeteria Chef opens
 * the choice panel instead, Proffesor McRonald ends the game as a loss, and Germione Hanger
 * records a second event.
 */
using UnityEngine;

public class DialogueTrigger : MonoBehaviour
{
    public NPC speaker;
    Interactables booleans;
    ChaosManager chaos;
    // Start is called before the first frame update
    void Start()
    {
        booleans = FindObjectOfType<Interactables>();
        chaos = FindObjectOfType<ChaosManager>();
    }


    public void TriggerDialogue()
    {
        int events = booleans.events.Count;

        if (events == 1 && speaker.NPC_Name.Equals("Cafeteria Chef"))
        {
            FindObjectOfType<ChoiceManager>().OpenChoiceArea(speaker);
            return;
        }
        if (FindObjectOfType<SettingsMenu>().playSFX)
        {
            this.gameObject.GetComponent<AudioSource>().Play();
        }
        FindObjectOfType<DialogueManager>().StartConversation(speaker);




        if (events == 1 && speaker.NPC_Name.Equals("Proffesor McRonald"))
        {
            booleans.events.Clear();
            chaos.EndGame(false);
        }
        else if (events == 1 && speaker.NPC_Name.Equals("Germione Hanger"))
        {
            booleans.events.Add(true);
        }

    }

}
