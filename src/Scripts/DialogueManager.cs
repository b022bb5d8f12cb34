using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DialogueManager : MonoBehaviour
{
    /// <summary>
    /// Lines of the current conversation, one taken per DisplayNextDialogue call.
    /// </summary>
    Queue<string> dialogues;

    [SerializeField] List<NPC> nPCs;
    [SerializeField] TextMeshProUGUI nameText;
    [SerializeField] TextMeshProUGUI dialogueText;
    [SerializeField] GameObject speakerImage;
    [SerializeField] GameObject dialogueArea;
    [SerializeField] Interactables booleans;
    [SerializeField] GameObject[] tutorialTexts;
    [SerializeField] AudioClip[] audioClips;
    public bool currentDialogEnded = true;


    private void Start()
    {
        // Created in Start, so StartConversation must not run before this object's Start.
        dialogues = new Queue<string>();
    }

    public void StartConversation(NPC speaker)
    {
        foreach (GameObject tutorialText in tutorialTexts)
        {
            tutorialText.SetActive(false);
        }

        dialogueArea.SetActive(true);

        nameText.text = speaker.NPC_Name;
        speakerImage.GetComponent<Image>().sprite = speaker.NPC_Pic;

        // Drops any lines left from an earlier or transferred conversation.
        dialogues.Clear();

        int events = booleans.events.Count;
        // 0 means no choice made, or no ChoiceManager in the scene.
        int choice = FindObjectOfType<ChoiceManager>() != null ? FindObjectOfType<ChoiceManager>().choice : 0;


        DisplayDialogue(speaker,events,choice);
        PlaySfxIfAny(speaker,events);
    }

    /// <summary>
    /// Queues the lines after the marker line equal to the events count (e.g. "2"); the marker
    /// itself is never queued.
    /// </summary>
    private void DisplayDialogue(NPC speaker, int eventsPassed, int choice)
    {
        bool initialFound = false;
        bool choiceFound = false;
        foreach (string line in speaker.dialogues)
        {
            //Find first string that matches amount of events.
            //After finding, add to queue until the next one is not a part of the event.
            if (line == eventsPassed.ToString() && !initialFound || initialFound)
            {
                if (!initialFound)
                {
                    initialFound = true;
                }
                else
                {

                    //skip strings with same event (not the first time).
                    try
                    {
                        // A numeric line above eventsPassed ends the scan. int.Parse throws on
                        // ordinary text, and the empty catch lets that text through.
                        if (int.Parse(line) > eventsPassed)
                        {
                            break; //leave strings after;
                        }
                    }
                    catch (System.Exception)
                    {
                    }


                    // if string has a "-" in front, it's a decision point.
                    if ((line.Length > 1 && line[1] == '-') || ((!choiceFound && choice != 0 && speaker.NPC_Name.Equals("Cafeteria Chef"))))
                    {

                        // A line shorter than three characters throws here, is caught, and is then
                        // queued like ordinary text.
                        try
                        {
                            //check if the char after the '-' char is equal to chosen choice.
                            if ((line[2] - '0') != choice && !choiceFound)
                            {
                                continue; // choice not found yet, and not found in iteration.
                            }
                            else if(!choiceFound)
                            {
                                choiceFound = true;
                                // The matching tagged line is skipped; only the lines after it are
                                // queued.
                                continue; //Go to next iteration << Continue with the rest of the if/else block below if choiceFound.
                            }

                            // Choice found, process rest of dialogue with the same char (e.g. "3-"), and no other choices.

                            if (((line[2] >= '0') && (line[2] <= '3')) && choiceFound && (line[2] - '0') > choice)
                            {
                                //Other choices not allowed.
                                break;
                            }
                            //other characters added regardless

                        }
                        catch { }


                    }

                    dialogues.Enqueue(line);

                }
            }


        }
        DisplayNextDialogue();


        // Added after the text is shown, so this conversation still used 1 event; the count is now
        // 2.
        if(choice == 3 && eventsPassed == 1) //Make choice 3 = event 2 for Dexter
        {
            booleans.events.Add(true);
        }
        
    }

    public void DisplayNextDialogue()
    {
        // Set first so a return on end or transfer leaves the conversation marked ended.
        currentDialogEnded = true;

        //End dialogue if no more dialogues.
        if (dialogues.Count == 0)
        {
            EndDialogue();
            return;
        }

        //Check if dialogue was transferred
        bool transferred = CheckDialogueTransfer();

        //Transfer might have ended dialogue;
        if (transferred || dialogues.Count == 0)
        {
            return;
        }

        //Take next string in the queue.
        string sentence = dialogues.Dequeue();

        
        // Stops a sentence still being typed so two typers never write into dialogueText together.
        StopAllCoroutines();
        StartCoroutine(SentenceTyper(sentence));

        
        currentDialogEnded = false;

    }

    private void EndDialogue()
    {
        dialogueArea.SetActive(false);
    }

    /// <summary>
    /// A line starting with '{' hands off to another NPC. The single digit after it indexes nPCs,
    /// so "{2" opens nPCs[2]. It adds one event first, and the '{' line is never shown.
    /// </summary>
    private bool CheckDialogueTransfer()
    {
        //If the next dialogue is a transfer dialogue, do not go past it.
        if (dialogues.Peek()[0].Equals('{'))
        {

            //get int1
            int npcIndex = dialogues.Peek()[1] - '0';

            //end dialogue.
            EndDialogue();

            //update events
            booleans.events.Add(true);

            //transfer to next dialogue.
            StartConversation(nPCs[npcIndex]);
            return true;

        }
        return false;
    }


    /// <summary>
    /// Reveals one character per frame.
    /// </summary>
    IEnumerator SentenceTyper(string sentence)
    {
        dialogueText.text = "";

        foreach (char letter in sentence.ToCharArray())
        {
            dialogueText.text += letter;
            yield return null; //We can add a tiny delay if we want.
        }
    }

    /// <summary>
    /// Needs a SettingsMenu in the scene and both audioClips entries assigned.
    /// </summary>
    public void PlaySfxIfAny(NPC speaker, int events)
    {
        //Play SFX By Event
        if (FindObjectOfType<SettingsMenu>().playSFX)
        {

        if ((events == 1) && speaker.NPC_Name.Equals("Germione Hanger") ) //event 1, speaker name
        {
            AudioSource.PlayClipAtPoint(audioClips[0], transform.position);
        }
        else if ((events == 3) && speaker.NPC_Name.Equals("Dexter"))
        {
            AudioSource.PlayClipAtPoint(audioClips[1], transform.position);
        }

        }
    }
}
