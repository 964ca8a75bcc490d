// Stand-in for the Fungus storytelling library, this project's fork (outside code): the manager
// object "FungusManager" and its parts (events, camera, music; saves are in SaveManager.cs).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fungus
{
    public sealed class FungusManager : MonoBehaviour
    {
        private static FungusManager instance;

        public CameraManager CameraManager { get; private set; }
        public MusicManager MusicManager { get; private set; }
        public EventDispatcher EventDispatcher { get; private set; }
        public SaveManager SaveManager { get; private set; }

        /// <summary>The one manager, made on first use (kept across scene loads).</summary>
        public static FungusManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<FungusManager>();
                    if (instance == null)
                    {
                        GameObject go = new GameObject("FungusManager");
                        DontDestroyOnLoad(go);
                        instance = go.AddComponent<FungusManager>();
                    }
                }
                return instance;
            }
        }

        private void Awake()
        {
            CameraManager = gameObject.AddComponent<CameraManager>();
            MusicManager = gameObject.AddComponent<MusicManager>();
            EventDispatcher = gameObject.AddComponent<EventDispatcher>();
            SaveManager = gameObject.AddComponent<SaveManager>();
        }
    }

    public class CameraManager : MonoBehaviour
    {
        /// <summary>Texture drawn over the screen while fading (null: none).</summary>
        public Texture2D ScreenFadeTexture { get; set; }
    }

    public class MusicManager : MonoBehaviour
    {
        private AudioSource audioSource;

        private void Awake()
        {
            audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.playOnAwake = false;
        }

        /// <summary>Plays the clip from atTime seconds (fadeDuration is not heard in the stand-in).</summary>
        public void PlayMusic(AudioClip musicClip, bool loop, float fadeDuration, float atTime)
        {
            audioSource.clip = musicClip;
            audioSource.loop = loop;
            audioSource.Play();
            audioSource.time = atTime;
        }
    }

    /// <summary>Events by their type: listeners of T get each raised T.</summary>
    public class EventDispatcher : MonoBehaviour
    {
        public delegate void TypedHandler<T>(T evt);

        private readonly Dictionary<Type, List<Delegate>> handlers = new Dictionary<Type, List<Delegate>>();

        public void AddListener<T>(TypedHandler<T> handler)
        {
            List<Delegate> list;
            if (!handlers.TryGetValue(typeof(T), out list))
            {
                list = new List<Delegate>();
                handlers.Add(typeof(T), list);
            }
            list.Add(handler);
        }

        public void RemoveListener<T>(TypedHandler<T> handler)
        {
            List<Delegate> list;
            if (handlers.TryGetValue(typeof(T), out list))
            {
                list.Remove(handler);
            }
        }

        public void Raise<T>(T evt)
        {
            List<Delegate> list;
            if (handlers.TryGetValue(typeof(T), out list))
            {
                foreach (Delegate handler in list.ToArray())
                {
                    ((TypedHandler<T>)handler)(evt);
                }
            }
        }
    }
}
