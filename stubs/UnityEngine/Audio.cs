// Stand-in for UnityEngine's audio: clips, sources and the audio clock; nothing is heard (Unity is not available here).
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class AudioSettings
    {
        // Seconds; the frame pump (UnityEngine.StandIn.Player.Step) advances it.
        public static double dspTime { get; internal set; }
    }

    public sealed class AudioClip : Object
    {
        int samples_;
        int frequency_;

        AudioClip() { }

        public int samples => samples_;
        public int frequency => frequency_;
        public float length => frequency_ > 0 ? (float)samples_ / frequency_ : 0f;

        // For hosts and tests; the project never makes clips itself.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples_ = lengthSamples, frequency_ = frequency };
        }

        // Length from a .wav header; any other or unreadable file gives a one-second clip.
        internal static AudioClip FromFile(string name, string path)
        {
            AudioClip clip = Create(name, 44100, 1, 44100, false);
            try
            {
                byte[] data = File.ReadAllBytes(path);
                if (data.Length < 12 || Encoding.ASCII.GetString(data, 0, 4) != "RIFF" || Encoding.ASCII.GetString(data, 8, 4) != "WAVE") return clip;
                int channels = 0, rate = 0, bits = 0;
                for (int pos = 12; pos + 8 <= data.Length;)
                {
                    string id = Encoding.ASCII.GetString(data, pos, 4);
                    int size = BitConverter.ToInt32(data, pos + 4);
                    if (id == "fmt " && pos + 24 <= data.Length)
                    {
                        channels = BitConverter.ToInt16(data, pos + 10);
                        rate = BitConverter.ToInt32(data, pos + 12);
                        bits = BitConverter.ToInt16(data, pos + 22);
                    }
                    else if (id == "data" && channels > 0 && rate > 0 && bits > 0)
                    {
                        int samples = size / (channels * (bits / 8));
                        if (samples > 0) return Create(name, samples, channels, rate, false);
                    }
                    if (size < 0) break;
                    pos += 8 + size + (size & 1);
                }
            }
            catch (IOException)
            {
            }
            return clip;
        }
    }

    // Playback follows AudioSettings.dspTime: PlayScheduled(t) starts the clip at t from the
    // current time offset; the source counts as playing from the call (even before t) until the
    // clip has played to its end (never when looping) or Stop() is called.
    public class AudioSource : Behaviour
    {
        bool scheduled_;
        double start_;
        float offset_;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public int priority { get; set; } = 128;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }

        public bool isPlaying
        {
            get
            {
                Sync();
                return scheduled_;
            }
        }

        // Playback position in seconds.
        public float time
        {
            get
            {
                Sync();
                if (!scheduled_ || AudioSettings.dspTime < start_) return offset_;
                double pos = offset_ + (AudioSettings.dspTime - start_);
                float len = clip != null ? clip.length : 0f;
                if (loop && len > 0f) pos %= len;
                return (float)pos;
            }
            set
            {
                Sync();
                offset_ = value;
                if (scheduled_ && AudioSettings.dspTime > start_) start_ = AudioSettings.dspTime;
            }
        }

        public void PlayScheduled(double time)
        {
            if (clip == null) return;
            scheduled_ = true;
            start_ = time;
        }

        public void Stop()
        {
            scheduled_ = false;
            offset_ = 0f;
        }

        // Ends playback once the clip has run out.
        void Sync()
        {
            if (!scheduled_ || loop) return;
            if (clip == null || offset_ + (AudioSettings.dspTime - start_) >= clip.length) Stop();
        }
    }

    public class AudioListener : Behaviour
    {
    }

    public enum AudioRolloffMode
    {
        Linear,
    }
}
