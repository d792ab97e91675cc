/*
 * Plays the trailer only when the video is prepared and the trailer song has started on the main
 * menu playlist. Each of these is reported by its own callback into ReadyCheck, and the viewer
 * stays black until then. Skipping or reaching the video's end closes the trailer once: playback
 * and voice-over stop, the shade fades out over a second, the object deactivates and the parent is
 * told.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.Video;

public class TrailerViewer : MonoBehaviour, ICustomEventReceiver
{
	public VideoPlayer VideoPlayer;
	public AudioMixer MenuMixer;
	public RawImage VideoViewer;
	public Image Shade;

	/// <summary>
	/// Static, so it is shared by all instances; it is reset in Awake and set when playback starts.
	/// </summary>
	public static bool HasViewed { get; private set; }

	[HideInInspector]
	public CampaignMapInteractions Parent;

	private bool _videoLoaded;
	private bool _audioLoaded;
	private bool _finished;

	private const float FADE_DURATION = 1.0f;
	private const string MUSIC_CHANNEL = "Music";
	private const string PLAYLIST = "MainMenuPlaylist";
	private const string ON_SONG_STARTED = "OnSongStarted";
	private const string TRAILER_MUSIC = "Trailer";
	private const string TRAILER_VO = "Trailer VO";

	/// <summary>
	/// Reads and writes the Music mixer parameter as a linear volume through the conversions below.
	/// </summary>
	private float TrailerVolume
	{
		get
		{
			MenuMixer.GetFloat(MUSIC_CHANNEL, out float value);
			return DBToLinear(value);
		}
		set { MenuMixer.SetFloat(MUSIC_CHANNEL, LinearToDB(value)); }
	}

	private List<AudioEventGroup> _audioEvents = new List<AudioEventGroup>();

	private void Awake()
	{
		VideoPlayer.prepareCompleted += OnVideoPrepared;
		VideoPlayer.loopPointReached += OnLoopPointReached;
		VideoViewer.color = Color.black;
		HasViewed = false;
	}

	private void Start()
	{
		VideoPlayer.Prepare();
		MasterAudio.ChangePlaylistByName(PLAYLIST, TRAILER_MUSIC, true);
	}

	private void OnEnable()
	{
		// Registers interest in the OnSongStarted event, which ReceiveEvent turns into
		// _audioLoaded.
		_audioEvents.Add(new AudioEventGroup() { customEventName = ON_SONG_STARTED });
		RegisterReceiver();
	}

	private void OnDisable()
	{
		UnregisterReceiver();
	}

	public void OnSkipVideo()
	{
		ClosePlayer();
	}

	public void OnVideoPrepared(VideoPlayer source)
	{
		_videoLoaded = true;
		ReadyCheck();
	}

	public void OnLoopPointReached(VideoPlayer source)
	{
		ClosePlayer();
	}

	public void ClosePlayer()
	{
		// _finished keeps the skip button and the end of the video from both running the close.
		if (!_finished)
		{
			_finished = true;
			VideoPlayer.Stop();
			MasterAudio.StopAllOfSound(TRAILER_VO);
			VideoViewer.enabled = false;
			Shade.DOColor(Color.clear, FADE_DURATION).OnComplete(() => { gameObject.SetActive(false); });
			Parent.OnTrailerComplete();
		}
	}

	public void ReadyCheck()
	{
		if (_videoLoaded && _audioLoaded)
		{
			HasViewed = true;
			VideoViewer.color = Color.white;
			VideoViewer.texture = VideoPlayer.texture;
			VideoPlayer.Play();
			MasterAudio.PlaySoundAndForget(TRAILER_VO);
		}
	}

	#region Master Audio Control

	public void CheckForIllegalCustomEvents()
	{
	}

	public void ReceiveEvent(string customEventName, Vector3 originPoint)
	{
		// Only the first song start counts.
		if (!_audioLoaded && customEventName.Equals(ON_SONG_STARTED))
		{
			_audioLoaded = true;
			ReadyCheck();
		}
	}

	public bool SubscribesToEvent(string customEventName)
	{
		return customEventName.Equals(ON_SONG_STARTED);
	}

	public void RegisterReceiver()
	{
		MasterAudio.AddCustomEventReceiver(this, transform);
	}

	public void UnregisterReceiver()
	{
		MasterAudio.RemoveCustomEventReceiver(this);
	}

	public IList<AudioEventGroup> GetAllEvents()
	{
		return _audioEvents;
	}

	#endregion

	#region Audio Methods

	/// <summary>
	/// Example: -6.02 dB gives about 0.5, and 0 dB gives 1.
	/// </summary>
	private float DBToLinear(float db)
	{
		return Mathf.Pow(10.0f, db / 20.0f);
	}

	/// <summary>
	/// Example: 0.5 gives about -6.02 dB. Zero or less has no logarithm, so it maps to -80 dB.
	/// </summary>
	private float LinearToDB(float linear)
	{
		if (linear > 0)
			return 20.0f * Mathf.Log10(linear);
		else
			return -80.0f;
	}

	#endregion
}
