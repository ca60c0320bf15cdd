// Stand-in for the Unity engine: a video player that counts frames (no picture is produced).
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        // The index of the frame shown: 0 to frameCount - 1.
        public long frame { get; set; }
        // Set by the host: a stand-in has no clip file to read the count from.
        public ulong frameCount { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying => bPlaying;

        private bool bPlaying;
        private bool bAwakeDone;    // playOnAwake handled (or Play/Pause/Stop called first)

        // Resumes; at the end it starts again from frame 0.
        public void Play()
        {
            bAwakeDone = true;
            if (frame >= (long)frameCount - 1) frame = 0;
            bPlaying = frame < (long)frameCount - 1;
        }

        public void Pause()
        {
            bAwakeDone = true;
            bPlaying = false;
        }

        public void Stop()
        {
            bAwakeDone = true;
            bPlaying = false;
            frame = 0;
        }

        // One video frame per engine frame; stops on the last frame, frameCount - 1.
        internal override void OnTick()
        {
            if (!bAwakeDone)
            {
                bAwakeDone = true;
                if (playOnAwake) Play();
            }
            if (!bPlaying) return;
            frame++;
            if (frame >= (long)frameCount - 1)
            {
                frame = (long)frameCount - 1;
                bPlaying = false;
            }
        }

        // A clone starts fresh, as a newly instantiated player would.
        internal override void OnCloned()
        {
            bPlaying = false;
            bAwakeDone = false;
            frame = 0;
        }
    }
}
