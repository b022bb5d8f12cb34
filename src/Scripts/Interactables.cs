/*
 * Tracks story progress as a list of events, one entry per step. Each frame it sets the chaos
 * value to ten per entry, so three events give 30.
 */
using System.Collections.Generic;
using UnityEngine;

public class Interactables : MonoBehaviour
{
    private ChaosManager chaos;
    public List<bool> events;
    // Start is called before the first frame update
    void Start()
    {
        events = new List<bool>();
        chaos = FindObjectOfType<ChaosManager>();
    }

   public void CollectPaperball()
    {
        // Expects at least two tagged objects; both are destroyed and one event is recorded.
        GameObject[] balls = GameObject.FindGameObjectsWithTag("paperball");
        Destroy(balls[0]);
        events.Add(true);

        Destroy(balls[1]);
        

    }

    public void CollectLaxative()
    {
        GameObject[] laxatives = GameObject.FindGameObjectsWithTag("laxative");
        events.Add(true);
        Destroy(laxatives[0]);
        Destroy(laxatives[1]);
        
    }

    public void MixLaxative()
    {
        // Mixing with fewer than two events loses the game. At exactly two it records the third,
        // and later calls change nothing.
        if (events.Count < 2)
        {
            chaos.EndGame(false);
        }

        if (events.Count == 2)
        {
            events.Add(true);
        }
    }

    private void Update()
    {
        chaos.chaosValue = events.Count * 10;
    }

}
