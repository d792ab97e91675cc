// Stands in for Master Audio (a sound device): records what plays and which playlist runs, and delivers custom events.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio
    {
        private static readonly List<string> _played = new List<string>();
        private static readonly HashSet<string> _playing = new HashSet<string>();
        private static readonly Dictionary<string, string> _playlists = new Dictionary<string, string>();
        private static readonly Dictionary<string, object> _starting = new Dictionary<string, object>();
        private static readonly List<ICustomEventReceiver> _receivers = new List<ICustomEventReceiver>();

        /// <summary>The custom event the scene's playlist controllers fire when a song starts (null for none).</summary>
        public static string SongStartedCustomEvent = "OnSongStarted";

        /// <summary>Every sound played, in order (a record for tests).</summary>
        public static IReadOnlyList<string> PlayedSounds => _played;

        /// <summary>The playlist each playlist controller is playing (a record for tests).</summary>
        public static IReadOnlyDictionary<string, string> PlayingPlaylists => _playlists;

        static MasterAudio()
        {
            FrameRunner.ResetHooks += () =>
            {
                _played.Clear();
                _playing.Clear();
                _playlists.Clear();
                _starting.Clear();
                _receivers.Clear();
            };
        }

        /// <summary>Sounds have no length here: a sound keeps playing until stopped.</summary>
        public static void PlaySoundAndForget(string sType, float volumePercentage = 1f)
        {
            // The volume percentage is ignored here and only the sound group's name is recorded,
            // whereas Master Audio plays the sound at the volume percentage it is given.
            _played.Add(sType);
            _playing.Add(sType);
        }

        public static bool IsSoundGroupPlaying(string sType) => _playing.Contains(sType);

        public static void StopAllOfSound(string sType) => _playing.Remove(sType);

        public static void StartPlaylist(string playlistControllerName, string playlistName) =>
            ChangePlaylistByName(playlistControllerName, playlistName, true);

        /// <summary>With start, the playlist's first song starts on the next frame and fires the song-started event.</summary>
        public static void ChangePlaylistByName(string playlistControllerName, string playlistName, bool start = true)
        {
            StopPlaylist(playlistControllerName);
            if (start)
            {
                object request = new object();
                _starting[playlistControllerName] = request;
                FrameRunner.Post(() =>
                {
                    if (!_starting.TryGetValue(playlistControllerName, out object pending) || pending != request)
                    {
                        return;
                    }
                    _starting.Remove(playlistControllerName);
                    _playlists[playlistControllerName] = playlistName;
                    if (SongStartedCustomEvent != null)
                    {
                        FireCustomEvent(SongStartedCustomEvent, null);
                    }
                });
            }
        }

        public static void StopPlaylist(string playlistControllerName)
        {
            _starting.Remove(playlistControllerName);
            _playlists.Remove(playlistControllerName);
        }

        public static void AddCustomEventReceiver(ICustomEventReceiver receiver, Transform receiverTransform)
        {
            if (!_receivers.Contains(receiver))
            {
                _receivers.Add(receiver);
            }
        }

        public static void RemoveCustomEventReceiver(ICustomEventReceiver receiver) => _receivers.Remove(receiver);

        public static void FireCustomEvent(string customEventName, Transform originObject)
        {
            Vector3 origin = originObject != null ? originObject.position : Vector3.zero;
            foreach (ICustomEventReceiver receiver in _receivers.ToArray())
            {
                if (receiver.SubscribesToEvent(customEventName))
                {
                    receiver.ReceiveEvent(customEventName, origin);
                }
            }
        }
    }

    public interface ICustomEventReceiver
    {
        void ReceiveEvent(string customEventName, Vector3 originPoint);
        bool SubscribesToEvent(string customEventName);
    }

    public class AudioEventGroup
    {
        public string customEventName;
    }
}
