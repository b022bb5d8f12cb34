/*
 * Plays the example's scenes through the stub engine and checks the game scripts: dialogue
 * sections by event count, choices and hand-overs, collecting and mixing, the chaos bar, losing
 * and ending, the timer, the tutorial, the settings and replays. The constructor removes the
 * objects that outlive scene loads and the preferences, starts scene 0 and runs one frame so every
 * Start has run. Helpers call script methods directly, as a button's click would, then run frames
 * so typing and Update reactions take effect. The events list of Interactables is edited directly
 * to stand for progress through the game.
 */
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The stand-in's state is shared: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the scenes as the example builds them, from a new start of scene 0.
public class GameTests
{
    /// <summary>
    /// Console output is sent here so the tests can look for the "sound: NAME" lines.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        // These objects outlive scene loads, as the tests show for the Timer, so they are
        // destroyed before Start rebuilds scene 0. The ?. covers a test whose replay already
        // destroyed the Timer.
        Object.Destroy(GameObject.Find("SceneManager"));
        Object.Destroy(Object.FindObjectOfType<Timer>()?.gameObject);
        // This clears only the preferences held in memory; the file changes only when Save runs.
        PlayerPrefs.DeleteAll();
        System.Console.SetOut(output);
        Game.Start();
        Game.Run(1);
    }

    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
    static List<bool> Events => Find<Interactables>().events;
    static string Text(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;
    static bool Shown(string name) => GameObject.Find(name);
    static void Says(string line) => Assert.Equal(line, Text("Text"));
    static bool Playing(string name) => GameObject.Find(name).GetComponent<AudioSource>().isPlaying;

    static void Begin()
    {
        Find<TutorialScript>().GetStarted();
        Game.Run(1);
    }

    static void Talk(string name)
    {
        GameObject.Find(name).GetComponent<DialogueTrigger>().TriggerDialogue();
        // Sixty frames, one second, let the typed line complete.
        Game.Run(60);
    }

    static void Next()
    {
        Find<DialogueManager>().DisplayNextDialogue();
        Game.Run(60);
    }

    static void LoadNextScene()
    {
        Find<SceneActions>().LoadNextScene();
        Game.Run(1);
    }

    [Fact]
    public void TalkingTypesTheSectionOfTheEventCountAndClosesAtItsEnd()
    {
        Begin();
        // Without running frames, only the first character has been typed so far.
        GameObject.Find("Dexter").GetComponent<DialogueTrigger>().TriggerDialogue();
        Assert.Equal("Dexter", Text("Name"));
        Assert.Same(Game.Npcs[0].NPC_Pic, GameObject.Find("Speaker").GetComponent<Image>().sprite);
        Says("P");
        Game.Run(60);
        Says("Psst! Grab the paper balls.");
        Assert.True(Playing("Dexter"));
        Assert.False(Shown("Hint"));
        // Section "0" has two lines, so the second Next closes the box.
        Next();
        Says("Then go see the Chef.");
        Next();
        Assert.False(Shown("Dialogue"));
        // A count of one event selects Dexter's section "1".
        Events.Add(true);
        Talk("Dexter");
        Says("Now throw one at Germione.");
        Next();
        Assert.False(Shown("Dialogue"));
    }

    [Fact]
    public void TheChefAtEventOneOpensTheChoicesAndGivesOnlyTheChosenBranch()
    {
        Begin();
        Events.Add(true);
        Talk("Cafeteria Chef");
        Assert.True(Shown("Choices"));
        // Choice 1 gives only the lines after "#-1" and stops at "#-2".
        Find<ChoiceManager>().Choice1();
        Game.Run(60);
        Says("Mystery meat today.");
        Next();
        Says("T-1 hour to lunch. Shoo!");
        Next();
        Assert.False(Shown("Dialogue"));
        Talk("Cafeteria Chef");
        Find<ChoiceManager>().Choice2();
        Game.Run(60);
        Says("Thanks! Have a cookie.");
        // Neither choice changed the event count.
        Assert.Single(Events);
    }

    [Fact]
    public void ChoiceThreeAddsAnEventAndItsHandOverShowsTheNextSpeakersFirstLine()
    {
        Begin();
        Events.Add(true);
        Talk("Cafeteria Chef");
        // Choice 3 adds an event and its "{0" hands over to Dexter, adding another. With three
        // events, Dexter speaks his section "3".
        Find<ChoiceManager>().Choice3();
        Game.Run(60);
        Says("Help? Take this to Dexter.");
        Assert.Equal(2, Events.Count);
        Next();
        Assert.Equal(3, Events.Count);
        Assert.Equal("Dexter", Text("Name"));
        Says("The school is in chaos!");
        Assert.Contains("sound: Laugh", output.ToString());
        Next();
        Says("Here comes Germione.");
    }

    [Fact]
    public void GermioneAtEventOneAddsAnEventAndTheProfessorLosesTheGame()
    {
        Begin();
        Events.Add(true);
        Talk("Germione Hanger");
        Assert.Equal(2, Events.Count);
        Assert.Contains("sound: Ouch", output.ToString());
        // The count goes back to one event, so the Professor speaks his section "1", which ends
        // the game.
        Events.RemoveAt(0);
        Talk("Proffesor McRonald");
        Assert.True(Shown("Lose"));
        Assert.Empty(Events);
        Assert.False(Find<Timer>().startTimer);
        Assert.All(Game.Npcs, npc => Assert.False(Shown(npc.NPC_Name)));
    }

    [Fact]
    public void CollectingAddsEventsAndRemovesBothItemsAndMixingNeedsTwoEvents()
    {
        Interactables items = Find<Interactables>();
        // With no events yet, mixing shows Lose.
        items.MixLaxative();
        Assert.True(Shown("Lose"));
        items.CollectPaperball();
        Assert.Empty(GameObject.FindGameObjectsWithTag("paperball"));
        items.CollectLaxative();
        Assert.Empty(GameObject.FindGameObjectsWithTag("laxative"));
        items.MixLaxative();
        items.MixLaxative();
        Assert.Equal(3, Events.Count);
    }

    [Fact]
    public void TheChaosBarShowsTenAnEventClampedInTheGradientsColour()
    {
        Slider bar = Find<ChaosManager>().chaosBar;
        Image fill = GameObject.Find("Fill").GetComponent<Image>();
        Events.Add(true);
        Game.Run(2);
        Assert.Equal(10, bar.value);
        // 10 of 30 is 1/3 along the gradient, two thirds of the way from green to yellow, so red
        // is 0.667.
        Assert.Equal("RGBA(0.667, 1.000, 0.000, 1.000)", fill.color.ToString());
        Events.AddRange(new bool[3]);
        Game.Run(2);
        // Four events would make 40, which the slider clamps to its maximum of 30.
        Assert.Equal(30, bar.value);
        Find<ChaosManager>().AddChaos(5);
        // chaosValue itself is not clamped: 40 plus 5 gives 45.
        Assert.Equal(45, Find<ChaosManager>().chaosValue);
    }

    [Fact]
    public void AFullBarEndsTheLevelOnceTheDialogueHasEndedAndKeepsTheBestTime()
    {
        Begin();
        Talk("Dexter");
        Events.AddRange(new bool[3]);
        Game.Run(2);
        // The bar is full, but NextScene waits until Dexter's open dialogue is closed.
        Assert.False(Shown("NextScene"));
        Next();
        Next();
        Assert.True(Shown("NextScene"));
        Timer timer = Find<Timer>();
        LoadNextScene();
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Same(timer, Find<Timer>());
        // A worse stored time, so this run's time becomes the best.
        PlayerPrefs.SetString("highscore", "59:59");
        Game.Run(150);
        // After 150 frames (2.5 seconds) in scene 1, which has a new Interactables, these four
        // events fill its bar of 40.
        Events.AddRange(new bool[4]);
        Game.Run(3);
        Assert.True(Shown("End"));
        Assert.Equal(timer.displayTime, Text("ThisTime"));
        Assert.Equal(timer.displayTime, Text("HighTime"));
        // Ending the level wrote the preferences to the file beside the program.
        Assert.Contains("highscore\t" + timer.displayTime, File.ReadAllText(System.AppContext.BaseDirectory + "PlayerPrefs.txt"));
        PlayerPrefs.SetString("highscore", "00:00");
        // HighTime follows the stored value on the next frame; after DeleteAll it falls back to
        // this run's time.
        Game.Run(1);
        Assert.Equal("00:00", Text("HighTime"));
        PlayerPrefs.DeleteAll();
        Game.Run(1);
        Assert.Equal(timer.displayTime, Text("HighTime"));
    }

    [Fact]
    public void TheTimerCountsUntilTheBarIsFullAndStartsByItselfInSceneOne()
    {
        Begin();
        // A single frame of 65 seconds shows as 01:05.
        Engine.Frame(65);
        Assert.Equal("01:05", Text("TimerText"));
        Events.AddRange(new bool[3]);
        Game.Run(3);
        // Once the bar is full, further time is not counted.
        Engine.Frame(60);
        Assert.Equal("01:05", Text("TimerText"));
        LoadNextScene();
        // Scene 1 starts the kept Timer by itself, so 10 more seconds give 01:15.
        Engine.Frame(10);
        Assert.Equal("01:15", Text("TimerText"));
    }

    [Fact]
    public void TheTutorialShowsTheObjectivesThenStartsTheLevel()
    {
        Find<TutorialScript>().StartChaos();
        Assert.True(Shown("Objectives"));
        Assert.True(Shown("GetStarted"));
        Assert.False(Shown("TutorialButton"));
        // StartChaos clears the tutorial area's sprite.
        Assert.Null(GameObject.Find("TutorialArea").GetComponent<Image>().sprite);
        Find<TutorialScript>().GetStarted();
        Assert.False(Shown("TutorialArea"));
        Assert.True(Shown("Dexter"));
        Assert.True(Find<Timer>().startTimer);
    }

    [Fact]
    public void SettingsAreShownSavedAndRestoredAndSilenceTheSounds()
    {
        SceneActions actions = Find<SceneActions>();
        actions.OpenCloseSettings();
        Assert.True(Shown("Settings"));
        actions.OpenCloseSettings();
        Assert.False(Shown("Settings"));
        SettingsMenu settings = Find<SettingsMenu>();
        settings.SetVolume(-20);
        // A click plays the manager's click sound.
        Input.Click();
        Game.Run(1);
        Assert.True(Playing("SceneManager"));
        settings.ToggleSFX(false);
        // Restart reloads the scene, and the tests see the volume and SFX setting come back from
        // the preferences.
        actions.Restart();
        Game.Run(1);
        settings = Find<SettingsMenu>();
        Assert.True(settings.audioMixer.GetFloat("Volume", out float volume) && volume == -20);
        Assert.Equal(-20, settings.slider.value);
        Assert.False(settings.toggle.isOn);
        Input.Click();
        Begin();
        Talk("Dexter");
        // With SFX off, neither the click nor Dexter's voice plays.
        Assert.False(Playing("SceneManager"));
        Assert.False(Playing("Dexter"));
    }

    [Fact]
    public void ReplayRestartsSceneZeroAndReloadsSceneOneAndExitQuits()
    {
        SceneActions actions = Find<SceneActions>();
        Timer timer = Find<Timer>();
        Find<Interactables>().MixLaxative();
        actions.Replay();
        Game.Run(1);
        // Replay in scene 0 destroys the kept SceneActions and Timer and builds scene 0 anew.
        Assert.False(actions);
        Assert.False(timer);
        Assert.True(Shown("TutorialButton"));
        actions = Find<SceneActions>();
        LoadNextScene();
        ChaosManager chaos = Find<ChaosManager>();
        Find<Interactables>().MixLaxative();
        // In scene 1, Replay keeps SceneActions, reloads scene 1 and hides Lose.
        actions.Replay();
        Game.Run(1);
        Assert.False(Shown("Lose"));
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.False(chaos);
        Assert.True(actions);
        bool quit = false;
        Application.quitting += () => quit = true;
        actions.Exit();
        Assert.True(quit);
    }

    [Fact]
    public void CharactersLeaveAtTheirEventOnceTheDialogueHasEnded()
    {
        Begin();
        Talk("Dexter");
        Events.AddRange(new bool[2]);
        Game.Run(1);
        // Two events reach the Professor's removeAfterEvent, but he stays while Dexter's dialogue
        // is open.
        Assert.True(Shown("Proffesor McRonald"));
        Next();
        Next();
        Assert.False(Shown("Proffesor McRonald"));
        Assert.True(Shown("Dexter"));
        LoadNextScene();
        // Scene 1's new Interactables starts from none, so three events reach the Chef's
        // removeAfterEvent of 3.
        Events.AddRange(new bool[3]);
        Game.Run(1);
        Assert.False(Shown("Cafeteria Chef"));
        Assert.True(Shown("Dexter"));
    }

    [Fact]
    public void TheOutlineShowsWhileTheMouseIsOverTheCharacter()
    {
        Begin();
        // The point lies inside Germione's box, x 5 to 7 and y -1 to 1; 7.5 is past its edge.
        Input.mousePosition = new Vector3(6.5f, -0.5f, 0);
        Game.Run(1);
        Assert.True(Shown("Germione Hanger outline"));
        Assert.False(Shown("Dexter outline"));
        Input.mousePosition = new Vector3(7.5f, 0, 0);
        Game.Run(1);
        Assert.False(Shown("Germione Hanger outline"));
    }
}
