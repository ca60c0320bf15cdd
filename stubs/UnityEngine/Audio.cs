// Stand-in for the Unity engine: audio clips and sources (no sound is produced).
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }   // seconds
        public int samples { get; private set; }    // sample frames per channel
        public int frequency { get; private set; }
        public int channels { get; private set; }

        private AudioClip() { }

        // A clip of the given size, as in Unity (used for placeholders).
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (frequency <= 0) throw new ArgumentException("frequency must be positive", nameof(frequency));
            if (channels <= 0) throw new ArgumentException("channels must be positive", nameof(channels));
            return new AudioClip
            {
                name = name,
                samples = lengthSamples,
                channels = channels,
                frequency = frequency,
                length = (float)lengthSamples / frequency,
            };
        }

        // Reads a PCM WAV file's "fmt " and "data" chunk headers; the samples themselves are not loaded.
        public static AudioClip FromWav(string file)
        {
            using var stream = File.OpenRead(file);
            using var reader = new BinaryReader(stream);
            if (stream.Length < 12 || Tag(reader) != "RIFF") throw Bad(file, "no RIFF header");
            reader.ReadUInt32();
            if (Tag(reader) != "WAVE") throw Bad(file, "not a WAVE file");

            int rate = 0, nChannels = 0, bits = 0;
            long dataBytes = -1;
            while (stream.Length - stream.Position >= 8 && (rate == 0 || dataBytes < 0))
            {
                string id = Tag(reader);
                long size = reader.ReadUInt32();
                long next = stream.Position + size + (size & 1);   // chunks are padded to even sizes
                if (id == "fmt ")
                {
                    if (size < 16) throw Bad(file, "short fmt chunk");
                    reader.ReadUInt16();                            // format tag
                    nChannels = reader.ReadUInt16();
                    rate = reader.ReadInt32();
                    reader.ReadUInt32();                            // byte rate
                    reader.ReadUInt16();                            // block align
                    bits = reader.ReadUInt16();
                }
                else if (id == "data")
                {
                    dataBytes = Math.Min(size, stream.Length - stream.Position);
                }
                stream.Position = Math.Min(next, stream.Length);
            }
            if (rate <= 0 || nChannels <= 0 || bits <= 0) throw Bad(file, "no usable fmt chunk");
            if (dataBytes < 0) throw Bad(file, "no data chunk");

            int frameBytes = nChannels * bits / 8;
            return new AudioClip
            {
                name = Path.GetFileNameWithoutExtension(file),
                channels = nChannels,
                frequency = rate,
                samples = (int)(dataBytes / frameBytes),
                length = (float)((double)dataBytes / ((double)rate * frameBytes)),
            };
        }

        private static string Tag(BinaryReader reader) => Encoding.ASCII.GetString(reader.ReadBytes(4));

        private static InvalidDataException Bad(string file, string why) =>
            new InvalidDataException("Not a readable WAV file (" + why + "): " + file);
    }

    // Keeps time on Time.realtimeSinceStartup, so a playing source does not pause with timeScale.
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;
        public bool mute { get; set; }

        private bool bPlaying;           // between Play and Stop
        private bool bPaused;
        private float fStartRealtime;    // realtime when playing last (re)started
        private float fStartOffset;      // clip position at that moment
        private bool bAwakeDone;         // playOnAwake handled (or Play/Stop called first)

        private float Elapsed => bPaused ? fStartOffset : fStartOffset + (Time.realtimeSinceStartup - fStartRealtime);

        public bool isPlaying =>
            bPlaying && !bPaused && clip != null && (loop || Elapsed < clip.length);

        // Position in the clip, in seconds.
        public float time
        {
            get
            {
                if (!bPlaying || clip == null) return 0f;
                float t = Elapsed;
                if (loop) return clip.length > 0f ? t % clip.length : 0f;
                return t < clip.length ? t : 0f;
            }
            set
            {
                fStartOffset = value;
                fStartRealtime = Time.realtimeSinceStartup;
            }
        }

        public void Play()
        {
            bAwakeDone = true;
            if (bPaused) { UnPause(); return; }
            bPlaying = clip != null;
            fStartOffset = 0f;
            fStartRealtime = Time.realtimeSinceStartup;
        }

        public void Stop()
        {
            bAwakeDone = true;
            bPlaying = false;
            bPaused = false;
            fStartOffset = 0f;
        }

        public void Pause()
        {
            if (!bPlaying || bPaused) return;
            fStartOffset = Elapsed;
            bPaused = true;
        }

        public void UnPause()
        {
            if (!bPaused) return;
            bPaused = false;
            fStartRealtime = Time.realtimeSinceStartup;
        }

        // The first tick of an active source stands in for Awake: playOnAwake starts the clip.
        internal override void OnTick()
        {
            if (bAwakeDone) return;
            bAwakeDone = true;
            if (playOnAwake) Play();
        }

        // A clone starts fresh, as a newly instantiated source would.
        internal override void OnCloned()
        {
            bPlaying = false;
            bPaused = false;
            fStartOffset = 0f;
            bAwakeDone = false;
        }
    }
}
