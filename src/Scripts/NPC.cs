/*
 * Holds one character's name, pictures, dialogue lines and the event count that removes it.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class NPC : ScriptableObject
{
    [TextArea] public string NPC_Name;
    public Sprite NPC_Pic;
    [TextArea(1,5)]public List<string> dialogues;
    public Sprite outlineImage;
    public Sprite backImage;
    public int removeAfterEvent = 0;

}
