/*
 * Awake must run before use: it sets Instance and adds the single AudioSource that every Play call
 * shares. Init gives each sound its own new object and source instead.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zalmera
{
    // Finds clips by name among the scene's clips: Init makes a sound object, Play a one-shot.
    public class SoundManager : MonoBehaviour
    {
        public enum SoundType
        {
            Effect
        }

        public static SoundManager Instance;
        public List<AudioClip> clips = new List<AudioClip>();
        private AudioSource oneShot;

        void Awake()
        {
            Instance = this;
            oneShot = gameObject.AddComponent<AudioSource>();
        }

        AudioClip Find(string clipName)
        {
            // Skips destroyed or empty entries; the first clip with that name wins, and no match
            // gives null.
            return clips.Find(c => c && c.name == clipName);
        }

        public AudioController Init(SoundType type, string clipName, float volume, bool loop, Transform parent, bool worldPositionStays)
        {
            GameObject go = new GameObject(type + " " + clipName);
            go.transform.SetParent(parent);
            // With worldPositionStays true, SetParent keeps the new object's world position, which
            // is the world origin; otherwise it sits on the parent's origin.
            if (!worldPositionStays)
                go.transform.localPosition = Vector3.zero;
            AudioController ac = go.AddComponent<AudioController>();
            ac.Audio = go.AddComponent<AudioSource>();
            // An unknown name leaves the clip null, and the controller is still returned.
            ac.Audio.clip = Find(clipName);
            ac.Audio.volume = volume;
            ac.Audio.loop = loop;
            return ac;
        }

        public void Play(SoundType type, string clipName, float volume = 1)
        {
            AudioClip clip = Find(clipName);
            if (!clip)
                return;
            // Because one source is shared, a new one-shot replaces the clip and restarts the
            // source, cutting off any clip still playing.
            oneShot.clip = clip;
            oneShot.volume = volume;
            oneShot.Play();
        }
    }
}
