// Stand-in for Unity's built-in components (Camera, SpriteRenderer, BoxCollider, Animation, AudioSource,
// CanvasGroup) and the AudioMixer asset: no rendering, sound or clips; they keep what the scripts set
// and record what they are asked to play, for the host to show.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Component
    {
        public Color backgroundColor;
        public float aspect = 9f / 16f;
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                {
                    Camera cam = go.GetComponent<Camera>();
                    if (cam != null && go.activeInHierarchy) return cam;
                }
                return null;
            }
        }
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Color color = new Color(1, 1, 1);
        public Sprite sprite;
    }

    public class Collider : Component
    {
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public class AnimationState
    {
        public float speed = 1f;
        public float time;
        public float length = 1f;
    }

    public class Animation : Component
    {
        public string clip = "";
        public string playing;      // the clip last played, until Stop
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationState this[string name]
        {
            get
            {
                if (!states.ContainsKey(name)) states[name] = new AnimationState();
                return states[name];
            }
        }

        public void Play() { playing = clip; }
        public void Play(string name) { playing = name; }
        public void Stop() { playing = null; }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float pitch = 1f;
        public int plays;           // how many times it was asked to sound

        public void Play() { plays++; }
        public void PlayDelayed(float delay) { plays++; }
        public void PlayOneShot(AudioClip shot) { plays++; }
        public void Stop() { }      // no sound plays here
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return values.TryGetValue(name, out value);
        }
    }
}
