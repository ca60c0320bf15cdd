// Stand-in for the Unity engine: audio clips and sources (no sound is produced).
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }   // seconds

        // Reads a PCM WAV file's "fmt " and "data" chunk headers; the samples themselves are not loaded.
        public static AudioClip FromWav(string file)
        {
            using BinaryReader reader = new BinaryReader(File.OpenRead(file));
            Stream stream = reader.BaseStream;
            if (Tag(reader) != "RIFF" || reader.ReadUInt32() == 0 || Tag(reader) != "WAVE") throw Bad(file);
            int nRate = 0, nFrameBytes = 0;
            long nDataBytes = -1;
            while (stream.Length - stream.Position >= 8 && (nRate == 0 || nDataBytes < 0))
            {
                string strId = Tag(reader);
                long nSize = reader.ReadUInt32();
                long nNext = stream.Position + nSize + (nSize & 1);   // chunks are padded to even sizes
                if (strId == "fmt ")
                {
                    reader.ReadUInt16();                            // format tag
                    int nChannels = reader.ReadUInt16();
                    nRate = reader.ReadInt32();
                    reader.ReadBytes(6);                            // byte rate, block align
                    nFrameBytes = nChannels * reader.ReadUInt16() / 8;
                }
                else if (strId == "data") nDataBytes = nSize;
                stream.Position = nNext;
            }
            if (nRate <= 0 || nFrameBytes <= 0 || nDataBytes < 0) throw Bad(file);
            return new AudioClip { name = Path.GetFileNameWithoutExtension(file), length = (float)((double)nDataBytes / nRate / nFrameBytes) };
        }

        static string Tag(BinaryReader reader) { return Encoding.ASCII.GetString(reader.ReadBytes(4)); }

        static InvalidDataException Bad(string file) { return new InvalidDataException("Not a readable WAV file: " + file); }
    }

    // Keeps time on Time.realtimeSinceStartup, so a playing source does not pause with timeScale.
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;

        bool bPlaying;          // between Play and Stop
        float fStartRealtime;   // realtime when playing started
        bool bAwakeDone;        // playOnAwake handled (or Play/Stop called first)

        public bool isPlaying
        {
            get { return bPlaying && clip != null && (loop || Time.realtimeSinceStartup - fStartRealtime < clip.length); }
        }

        public void Play()
        {
            bAwakeDone = true;
            bPlaying = clip != null;
            fStartRealtime = Time.realtimeSinceStartup;
        }

        public void Stop()
        {
            bAwakeDone = true;
            bPlaying = false;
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
            bAwakeDone = false;
        }
    }
}
