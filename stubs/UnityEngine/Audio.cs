// Stand-in for the Unity engine: audio (nothing is heard; each sound started is printed and timed by its
// clip's length), legacy Animation, Animator and ParticleSystem state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length { get { return frequency == 0 ? 0 : (float)samples / frequency; } }
        public bool LoadAudioData() { return true; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public class AudioSource : Behaviour
    {
        float startedAt;
        bool playing, paused;
        float pausedTime;
        readonly List<(AudioClip clip, float until)> oneShots = new List<(AudioClip, float)>();

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public bool ignoreListenerPause { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        internal void OnEnableInternal() { if (playOnAwake && clip != null && !playing) Play(); }

        float Length { get { return clip == null ? 0 : clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch)); } }

        public bool isPlaying
        {
            get
            {
                if (paused) return false;
                if (playing && (loop || Time.unscaledTime - startedAt < Length)) return true;
                return oneShots.Any(o => Time.unscaledTime < o.until);
            }
        }
        public float time
        {
            get { return !playing || clip == null ? 0 : paused ? pausedTime : (loop && Length > 0 ? (Time.unscaledTime - startedAt) % Length : Mathf.Min(Time.unscaledTime - startedAt, Length)) * Mathf.Abs(pitch); }
            set { startedAt = Time.unscaledTime - value / Mathf.Max(0.01f, Mathf.Abs(pitch)); }
        }

        string Describe(AudioClip c, float v)
        {
            return "[audio] " + name + " play " + (c != null ? c.name : "(no clip)") + (mute ? " (muted)" : "") + (Math.Abs(v - 1f) > 0.001f ? " volume " + v.ToString("0.##") : "");
        }

        public void Play()
        {
            // A disabled source or inactive object makes Play return silently here, whereas Unity
            // logs a warning that it cannot play.
            if (clip == null || !enabled || !gameObject.activeInHierarchy) return;
            playing = true; paused = false;
            startedAt = Time.unscaledTime;
            EngineHost.Print(Describe(clip, volume) + (loop ? " (loop)" : ""));
        }
        /// <summary>
        /// The start is printed at once and only the timing is moved by delay; Unity stays silent
        /// until the delay has passed.
        /// </summary>
        public void PlayDelayed(float delay) { Play(); startedAt += delay; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !enabled || !gameObject.activeInHierarchy) return;
            oneShots.RemoveAll(o => Time.unscaledTime >= o.until);
            oneShots.Add((clip, Time.unscaledTime + clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch))));
            EngineHost.Print(Describe(clip, volume * volumeScale) + " (one-shot)");
        }
        public void Stop()
        {
            if (playing || oneShots.Count > 0) EngineHost.Print("[audio] " + name + " stop");
            playing = false; paused = false; oneShots.Clear();
        }
        public void Pause() { if (playing && !paused) { pausedTime = time; paused = true; } }
        public void UnPause() { if (paused) { paused = false; time = pausedTime; } }

        /// <summary>
        /// Only prints the clip and position and ignores volume; Unity creates a temporary object
        /// with an audio source that plays the clip there.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            if (clip != null) EngineHost.Print("[audio] play " + clip.name + " at " + position);
        }
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float frameRate { get; set; } = 60f;
    }

    public class AnimationState
    {
        internal Animation owner;
        internal float startedAt;
        internal bool playing;
        public AnimationClip clip { get; internal set; }
        public string name { get; internal set; }
        public float speed { get; set; } = 1f;
        public bool enabled { get { return playing; } set { playing = value; } }
        public float weight { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip.length; } }
        public float time
        {
            get { return playing ? (Time.time - startedAt) * speed : 0f; }
            set { startedAt = Time.time - value / (speed == 0 ? 1 : speed); }
        }
        public float normalizedTime { get { return length == 0 ? 1 : time / length; } set { time = value * length; } }
        internal bool Running
        {
            get
            {
                if (!playing) return false;
                WrapMode w = wrapMode != WrapMode.Default ? wrapMode : owner.wrapMode;
                return w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever || time < length;
            }
        }
    }

    // Legacy animation: which clip plays and for how long, from the clips it holds.
    public class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> states = new List<AnimationState>();
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        public void AddClip(AnimationClip clip, string newName)
        {
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState { owner = this, clip = clip, name = newName, wrapMode = clip.wrapMode });
            if (this.clip == null) this.clip = clip;
        }
        public int GetClipCount() { return states.Count; }
        public AnimationClip GetClip(string name) { return this[name]?.clip; }
        public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }
        public IEnumerator GetEnumerator() { return states.ToList().GetEnumerator(); }

        public bool isPlaying { get { return states.Any(s => s.Running); } }
        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.Running; }

        public bool Play() { return clip != null && Play(states.FirstOrDefault(s => s.clip == clip)?.name ?? clip.name); }
        public bool Play(PlayMode mode) { return Play(); }
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationState s = this[animation];
            if (s == null) { Debug.Log("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            // Every state stops whatever the mode, while Unity's StopSameLayer stops only states
            // on the same layer.
            foreach (AnimationState o in states) o.playing = false;
            s.playing = true;
            s.startedAt = Time.time;
            EngineHost.Print("[anim] " + name + " play " + animation);
            return true;
        }
        /// <summary>
        /// fadeLength is ignored and the switch is immediate, whereas Unity blends over fadeLength
        /// seconds.
        /// </summary>
        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) { Play(animation, mode); }
        /// <summary>
        /// The state starts at once, not after the others finish as in Unity.
        /// </summary>
        public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers) { Play(animation); return this[animation]; }
        public void Stop() { foreach (AnimationState s in states) s.playing = false; }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) s.playing = false; }
        public void Rewind() { foreach (AnimationState s in states) s.startedAt = Time.time; }
        public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.startedAt = Time.time; }
        /// <summary>
        /// Empty here, while Unity applies the current animation state to the object.
        /// </summary>
        public void Sample() { }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool IsName(string name) { return stateName == name || (stateName != null && stateName.EndsWith("." + name)); }
    }

    public class RuntimeAnimatorController : Object { }

    // Animator parameters and the state last played; no state machine is evaluated.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        string state = "";
        float stateStart;
        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void SetTrigger(string name) { parameters[name] = true; EngineHost.Print("[anim] " + this.name + " trigger " + name); }
        public void ResetTrigger(string name) { parameters[name] = false; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && (bool)v; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) ? (float)v : 0f; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) ? (int)v : 0; }
        /// <summary>
        /// layer and normalizedTime are ignored, so the state always starts from its beginning,
        /// unlike Unity.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            state = stateName; stateStart = Time.time;
            EngineHost.Print("[anim] " + name + " play " + stateName);
        }
        /// <summary>
        /// Sets speed to zero here, while Unity's StopPlayback leaves recorder playback mode.
        /// </summary>
        public void StopPlayback() { speed = 0f; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            // The layer is ignored and length is always one second, unlike Unity's values from the
            // playing clip.
            return new AnimatorStateInfo { stateName = state, normalizedTime = (Time.time - stateStart) * speed, length = 1f };
        }
    }

    // A particle system always comes with the renderer that draws its particles.
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        bool playing;
        float startedAt;
        public struct EmissionModule
        {
            internal ParticleSystem owner;
            public bool enabled { get { return owner.emissionEnabled; } set { owner.emissionEnabled = value; } }
        }
        public struct MainModule
        {
            internal ParticleSystem owner;
            public bool loop { get { return owner.loop; } set { owner.loop = value; } }
            public float duration { get { return owner.duration; } }
        }
        internal bool emissionEnabled = true;
        public bool enableEmission { get { return emissionEnabled; } set { emissionEnabled = value; } }
        public bool loop { get; set; } = true;
        public float duration { get; set; } = 5f;
        public float startLifetime { get; set; } = 5f;
        public Color startColor { get; set; } = Color.white;
        public float startSize { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;
        int emitted;
        float lastEmit;
        // Emitted particles live for startLifetime.
        public int particleCount { get { return Time.time - lastEmit < startLifetime ? emitted : 0; } }
        public EmissionModule emission { get { return new EmissionModule { owner = this }; } }
        public MainModule main { get { return new MainModule { owner = this }; } }
        public bool isPlaying { get { return playing && (loop || Time.time - startedAt < duration); } }
        public bool isStopped { get { return !isPlaying && particleCount == 0; } }
        public bool IsAlive(bool withChildren = true) { return isPlaying || particleCount > 0; }

        public void Play(bool withChildren = true)
        {
            playing = true; startedAt = Time.time;
            EngineHost.Print("[particles] " + name + " play");
            if (withChildren) foreach (ParticleSystem c in Children()) c.Play(false);
        }
        public void Stop(bool withChildren = true)
        {
            playing = false;
            if (withChildren) foreach (ParticleSystem c in Children()) c.Stop(false);
        }
        /// <summary>
        /// Only stops playing and ignores withChildren, while Unity also pauses the children and
        /// freezes live particles.
        /// </summary>
        public void Pause(bool withChildren = true) { playing = false; }
        public void Clear(bool withChildren = true)
        {
            emitted = 0;
            if (withChildren) foreach (ParticleSystem c in Children()) c.Clear(false);
        }
        public void Emit(int count) { emitted = particleCount + count; lastEmit = Time.time; EngineHost.Print("[particles] " + name + " emit " + count); }
        IEnumerable<ParticleSystem> Children() { return GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this); }
    }

    public class ParticleSystemRenderer : Renderer { }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>
        /// Always stores the value and returns true, while Unity returns false for a name that is
        /// not an exposed parameter.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
    }
    public class AudioMixerGroup : Object { public AudioMixer audioMixer { get; set; } }
}
