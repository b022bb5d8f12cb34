/*
 * Shows a three-option panel for an NPC. When the player picks an option, it records the option
 * number, hides the panel and starts that NPC's conversation through DialogueManager.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ChoiceManager : MonoBehaviour
{
    [SerializeField] GameObject choiceArea;
    NPC thisNPC;
    public int choice;

    public void OpenChoiceArea(NPC speaker)
    {
        // The choice buttons take no argument, so the speaker is kept here for them to start the
        // same conversation.
        thisNPC = speaker;
        choiceArea.SetActive(true);
    }

    public void Choice1() {
        choice = 1;
        choiceArea.SetActive(false);
        FindObjectOfType<DialogueManager>().StartConversation(thisNPC);
    }

    public void Choice2()
    {
        choiceArea.SetActive(false);
        choice = 2;
        FindObjectOfType<DialogueManager>().StartConversation(thisNPC);
    }
    public void Choice3()
    {
        choiceArea.SetActive(false);
        choice = 3;
        FindObjectOfType<DialogueManager>().StartConversation(thisNPC);
    }
}
