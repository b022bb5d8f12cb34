// A plain stand-in for Unity's audio, UGUI and TextMeshPro, written from what the game's scripts
// call. The speaker is a device: a sound that plays is only recorded and its name printed.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true after Play, unlike Unity, where it turns false when the clip ends.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("sound: " + clip.name);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => Console.WriteLine("sound: " + clip.name);
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }
}

namespace UnityEngine.UI
{
    public class Slider : UIBehaviour
    {
        public float minValue, maxValue = 1;
        float current;

        public float value
        {
            get => current;
            set => current = Math.Clamp(value, minValue, maxValue);
        }

        public float normalizedValue => maxValue == minValue ? 0 : (current - minValue) / (maxValue - minValue);
    }

    public class Image : UIBehaviour
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Toggle : UIBehaviour
    {
        public bool isOn;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UIBehaviour
    {
        public string text = "";
    }
}
