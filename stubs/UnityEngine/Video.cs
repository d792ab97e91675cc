// Stand-in for UnityEngine.Video: a player whose clip plays for its length of game time.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        private bool _preparing;
        private int _prepareFrame;
        private double _time;

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;

        /// <summary>Seconds the clip lasts; the setter is a stand-in addition for the host.</summary>
        public double length { get; set; } = 30.0;

        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public Texture texture { get; private set; }

        /// <summary>Preparation finishes on a later frame.</summary>
        public void Prepare()
        {
            if (isPrepared || _preparing) return;
            _preparing = true;
            _prepareFrame = Time.frameCount;
        }

        public void Play()
        {
            Prepare();
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = isPrepared = _preparing = false;
            _time = 0.0;
            texture = null;
        }

        private void Update()
        {
            if (_preparing && Time.frameCount > _prepareFrame)
            {
                _preparing = false;
                isPrepared = true;
                texture = new Texture2D(16, 9) { name = name };
                prepareCompleted?.Invoke(this);
            }
            if (!isPlaying || !isPrepared) return;
            _time += Time.deltaTime;
            if (_time < length) return;
            isPlaying = false;
            _time = 0.0;
            loopPointReached?.Invoke(this);
        }
    }
}
