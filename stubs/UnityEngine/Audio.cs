// Stand-in for the engine's audio: AudioClip with the length of the decoded mp3, AudioSource playing along with the frames.
using System;
using System.Collections.Generic;
using System.IO;
using NLayer;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        // A clip of length 0 when the data is not an mp3, with the error logged as the engine does.
        internal static AudioClip FromMp3(string name, byte[] data)
        {
            AudioClip clip = new AudioClip { name = name };
            try
            {
                using MpegFile mp3 = new MpegFile(new MemoryStream(data));
                clip.length = (float)mp3.Duration.TotalSeconds;
            }
            catch (Exception e)
            {
                Debug.LogError("Cannot decode audio clip " + name + ": " + e.Message);
            }
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        // By reference: a destroyed source compares equal to null and to every other destroyed one.
        static readonly HashSet<AudioSource> playing = new HashSet<AudioSource>(ReferenceEqualityComparer.Instance);

        float position;

        public AudioClip clip { get; set; }

        public bool isPlaying => playing.Contains(this);

        // Seeks within the clip.
        public float time
        {
            get => position;
            set => position = clip == null ? 0f : Mathf.Clamp(value, 0f, clip.length);
        }

        // Plays on from the current time, so Play after Pause resumes.
        public void Play()
        {
            if (clip != null)
                playing.Add(this);
        }

        public void Pause()
        {
            playing.Remove(this);
        }

        public void Stop()
        {
            playing.Remove(this);
            position = 0f;
        }

        // Called by EngineHost.Step every frame: a playing source moves on by dt and stops at the clip's end.
        internal static void AdvanceAll(float dt)
        {
            foreach (AudioSource source in new List<AudioSource>(playing))
            {
                if (source == null || source.clip == null)
                {
                    playing.Remove(source);
                    continue;
                }
                source.position += dt;
                if (source.position >= source.clip.length)
                    source.Stop();
            }
        }
    }
}
