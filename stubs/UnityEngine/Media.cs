// Stand-in for the Unity engine, written for this project: sound, particles, animation, rendering
// and UI as plain state. Nothing is played, emitted or drawn.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, time, minDistance, maxDistance, spatialBlend, dopplerLevel;
        public bool loop;
        public AudioRolloffMode rolloffMode;

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = true;
    }

    public sealed class ParticleSystem : Component
    {
        public bool enableEmission;

        // How many particles Emit was asked for.
        public int particleCount { get; private set; }

        public void Emit(int count) => particleCount += count;
    }

    public enum AnimationBlendMode { Blend }

    public sealed class AnimationClip : Object
    {
    }

    public sealed class AnimationState
    {
        public string name;
        public float time;
        public bool enabled;
        public AnimationBlendMode blendMode;
    }

    // One AnimationState for each clip added; enumerating gives the states.
    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> states = new List<AnimationState>();

        public AnimationState this[string name] => states.Find(state => state.name == name);

        public void AddClip(AnimationClip clip, string newName) => states.Add(new AnimationState { name = newName });

        /// <summary>
        /// Only enables the named state and leaves the others enabled, unlike Unity's Play, which
        /// stops the other animations in the same layer.
        /// </summary>
        public bool Play(string animation)
        {
            Blend(animation);
            return true;
        }

        public void Blend(string animation) => this[animation].enabled = true;

        public IEnumerator GetEnumerator() => states.GetEnumerator();
    }

    public sealed class Material : Object
    {
        public Color color;
    }

    public class Renderer : Component
    {
        public Material[] materials;
    }

    public enum TextAnchor { LowerCenter }

    public sealed class Canvas : Behaviour
    {
    }
}

namespace UnityEngine.UI
{
    public sealed class Text : Behaviour
    {
        public string text = "";
        public int fontSize;
        public TextAnchor alignment;
    }

    public sealed class Button : Behaviour
    {
    }
}
