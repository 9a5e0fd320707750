/*
 * Drives one audio item's player from its own background thread, one message at a time.
 * SendMessage puts a command into a single slot and sets the ManualResetEvent; Main wakes, runs
 * the matching handler, resets the event and clears _isBusy, which lets the next sender in.
 * Handlers report state changes through the playlist's IAudioPlayListEventTrigger, and the first
 * Play starts a 100 ms timer that reports the position while Playing. Terminate disposes the
 * player, the bytes and the event, after which the thread exits.
 */
using WELVANOR.Core.ExtensionClasses;
using WELVANOR.Core.Services.Audio.Factories;
using Xamarin.Forms;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;

namespace WELVANOR.Core.Services.Audio.PlayList
{
    /// <summary>
    /// Commands a playback thread handles; after Terminate the thread exits.
    /// </summary>
    enum AudioPlaybackMessageType
    {
        None,

        Play,
        Stop,
        Pause,
        Seek,
        ChangeSpeaker,
        Terminate
    }

    internal sealed class AudioPlaybackThread
    {
        private readonly IAudioPlayerFactory _audioPlayerFactory;
        private IAudioPlayer _audioPlayer;
        private Thread _thread;
        private ParameterizedThreadStart _threadStart;
        private ManualResetEvent _mre;
        private IAudioPlayList _audioPlayList;
        private IAudioPlayListEventTrigger _audioPlayListEventTrigger;
        private AudioItem _audioItem;
        /// <summary>
        /// File bytes loaded by the first Play and kept, both for later Plays and for loading into
        /// a new player on ChangeSpeaker.
        /// </summary>
        private MemoryStream _audioBytes;

        /// <summary>
        /// True while no position timer is running; the timer sets it back to true when it stops
        /// itself.
        /// </summary>
        private bool _isPlaybackTimerNotCreated = true;
        private AudioPlaybackState _state;
        /// <summary>
        /// True while Main is handling a message; SendMessage waits on it together with the event.
        /// </summary>
        private bool _isBusy = false;
        /// <summary>
        /// Set by Terminate; tells Main to skip Reset on the disposed event and to return.
        /// </summary>
        private bool _isTerminated = false;

        private void OnStateChanged(object sender, string key, AudioPlaybackState oldState, AudioPlaybackState newState)
        {
            _audioPlayListEventTrigger.OnAudioStateChanged(sender, key, oldState, newState);
        }
        private void OnAudioPlayTimeChanged(object sender, string key, double currentPlayTime)
        {
            _audioPlayListEventTrigger.OnAudioPlayTimeChanged(sender, key, currentPlayTime);
        }

        public AudioPlaybackState State
        {
            get => _state;

            set
            {
                var oldState = _state;

                // Raises the state event only on a real change, so setting Stopped twice reports
                // it once.
                if (_state != value)
                {
                    _state = value;
                    OnStateChanged(this, Key, oldState, value);
                }
            }
        }
        public string Key => _audioItem.Key;

        private AudioPlaybackMessageType CurrentMessage { get; set; }
        private object[] CurrentMessageParameters { get; set; }

        public AudioPlaybackThread(IAudioPlayList audioPlayList, IAudioPlayerFactory audioPlayerFactory, AudioItem audioItem)
        {
            _audioPlayList = audioPlayList;
            _audioPlayListEventTrigger = _audioPlayList.As<IAudioPlayListEventTrigger>();
            _audioItem = audioItem;
            _threadStart = new ParameterizedThreadStart(ThreadMain);
            _thread = new Thread(_threadStart);
            _thread.IsBackground = true;
            _thread.Name = "AudioPlaybackThread";

            _audioPlayerFactory = audioPlayerFactory;
            // The player is built here on the sender's thread from audioItem.AudioSetting, which
            // must already be set.
            _audioPlayer = audioPlayerFactory.Create(audioItem.AudioSetting);

            // Created before Start, because Main's first step waits on it.
            _mre = new ManualResetEvent(false);
            _thread.Start();
        }
        /// <summary>
        /// Called by the player when playback ends; Stopped also makes the position timer end at
        /// its next tick.
        /// </summary>
        private void _audioPlayer_PlaybackEnded(object sender, EventArgs e)
        {
            State = AudioPlaybackState.Stopped;
        }

        /// <summary>
        /// Waits until the previous message has been picked up and handled, so a message sent
        /// right after another never overwrites it.
        /// </summary>
        public void SendMessage(AudioPlaybackMessageType message, params object[] parameters)
        {
            // WaitOne(0) tests without blocking whether an unread message is still in the slot,
            // and _isBusy covers the span after Main resets the event until it marks the handler
            // done; this must not be called once Terminate has run and the event is null.
            while (_isBusy || _mre.WaitOne(0))
            {
                Thread.Sleep(50);
            }

            CurrentMessage = message;
            CurrentMessageParameters = parameters;
            _mre.Set();
        }
        private void ThreadMain(object parameters)
        {
            try
            {
                Main(parameters);
            }
            catch (Exception e)
            {
                Log($"ERROR: {e}");
            }
        }
        private void Main(object parameters)
        {
            while (true)
            {
                // Blocks until SendMessage sets the event; only one message is held at a time, in
                // CurrentMessage and CurrentMessageParameters.
                _mre.WaitOne();
                _isBusy = true;

                switch (CurrentMessage)
                {
                    case AudioPlaybackMessageType.None: break;
                    case AudioPlaybackMessageType.Play: Play(); break;
                    case AudioPlaybackMessageType.Stop: Stop(); break;
                    case AudioPlaybackMessageType.Pause: Pause(); break;
                    case AudioPlaybackMessageType.Seek: Seek(); break;
                    case AudioPlaybackMessageType.ChangeSpeaker: ChangeSpeaker(); break;
                    case AudioPlaybackMessageType.Terminate: Terminate(); break;
                }

                // Reset before the slot is freed, so a message sent right after is not erased.
                // After Terminate the event handle is disposed, so the thread must exit without
                // calling Reset.
                if (!_isTerminated) _mre.Reset();

                _isBusy = false;

                if (_isTerminated) return;
            }
        }
        private void Play()
        {
            // Must be an AudioSettingContext; a null here makes the StartPosition read below
            // throw, which ends the thread.
            var audioSetting = CurrentMessageParameters[0] as AudioSettingContext;

            // Lazy load audio bytes
            if (_audioBytes == null)
            {
                _audioBytes = _audioItem.GetAudioStream();
                _audioPlayer.Load(_audioBytes);
            }

            // Register AudioPlayer Event Handler
            // Always detach and re-attach event handler, This was not working in android if we attach multiple times same event handler
            _audioPlayer.PlaybackEnded -= _audioPlayer_PlaybackEnded;
            _audioPlayer.PlaybackEnded += _audioPlayer_PlaybackEnded;

            // Check/Resume position
            var startPosition = audioSetting.StartPosition;
            // A start position of 0 leaves the player at its current position; ChangeSpeaker
            // passes its saved position, so for example 45.0 seeks there before playing.
            if (startPosition > 0)
            {
                _audioPlayer.Seek(startPosition);
            }

            // Play
            _audioPlayer.Play();

            // Wait for start
            while (!_audioPlayer.IsPlaying)
            {
                // Polls every 50 ms; until the player reports playing, this thread and any sender
                // waiting in SendMessage stay blocked.
                Thread.Sleep(50);
            }

            // Kick off timer for Audio playback position
            if (_isPlaybackTimerNotCreated)
            {
                // Ticks every 100 ms; while Paused it keeps running but reports nothing, and on
                // Stopped or None it returns false to end itself and resets the flag, so the next
                // Play starts a new timer.
                Device.StartTimer(TimeSpan.FromMilliseconds(100), () =>
                {
                    if (State == AudioPlaybackState.Stopped || State == AudioPlaybackState.None)
                    {
                        _isPlaybackTimerNotCreated = true;

                        return false;
                    }
                    else
                    {
                        if (State == AudioPlaybackState.Playing)
                        {
                            OnAudioPlayTimeChanged(this, Key, _audioPlayer.CurrentPosition);
                        }

                        return true;
                    }
                });

                _isPlaybackTimerNotCreated = false;
            }

            // Set only once the player reports playing, so subscribers see Playing after the audio
            // has started.
            State = AudioPlaybackState.Playing;
        }
        private void Stop()
        {
            _audioPlayer.Stop();

            // Returns only after the player stops reporting playing, so the Stopped event follows
            // the actual stop.
            while (_audioPlayer.IsPlaying)
            {
                Thread.Sleep(50);
            }

            State = AudioPlaybackState.Stopped;
        }
        private void Pause()
        {
            _audioPlayer.Pause();

            // As in Stop, Paused is reported only after the player has stopped playing.
            while (_audioPlayer.IsPlaying)
            {
                Thread.Sleep(50);
            }

            State = AudioPlaybackState.Paused;
        }
        private void Seek()
        {
            // The playlist sends a double; a seek leaves State unchanged and raises no event.
            double position = Convert.ToDouble(CurrentMessageParameters[0]);
            _audioPlayer.Seek(position);
        }
        /// <summary>
        /// Rebuilds the player for the new speaker and resumes at the saved position, for example
        /// at 12.3 s, if it was playing; a paused player keeps that position for its resume.
        /// </summary>
        private void ChangeSpeaker()
        {
            // Save playback states
            var oldState = State;
            // The position is read before pausing, while the old player still exists.
            var position = _audioPlayer.CurrentPosition;
            // The argument is cast directly, so it must be an OutputSpeakerType.
            var speakerType = (OutputSpeakerType)CurrentMessageParameters[0];

            // Pause playback
            if (State == AudioPlaybackState.Playing)
            {
                Pause();
                Thread.Sleep(50);
            }

            // Dispose old AudioPlayer
            _audioPlayer.PlaybackEnded -= _audioPlayer_PlaybackEnded;
            // Detached before Dispose, so the old player can no longer change State.
            _audioPlayer.Dispose();

            // Create and Load new AudioPlayer
            _audioItem.AudioSetting = new AudioSettingContext(speakerType, 0);
            _audioPlayer = _audioPlayerFactory.Create(_audioItem.AudioSetting);
            _audioPlayer.PlaybackEnded += _audioPlayer_PlaybackEnded;
            // The new player reads the kept bytes from their start; _audioBytes is already set,
            // because every thread's first message from the playlist is Play.
            _audioBytes.Position = 0;
            _audioPlayer.Load(_audioBytes);

            // Resume playback
            if (oldState == AudioPlaybackState.Playing)
            {
                var newAudioSetting = new AudioSettingContext(speakerType, position);
                // Play reads the slot, so the slot is overwritten with a setting that holds the
                // saved position before Play is called directly on this thread.
                CurrentMessage = AudioPlaybackMessageType.Play;
                CurrentMessageParameters = new object[1] { newAudioSetting };
                Play();
            }
            else if (oldState == AudioPlaybackState.Paused)
            {
                // A paused item is moved to the saved position on the new player and keeps State
                // Paused; Stopped or None items are not seeked.
                _audioPlayer.Seek(position);
            }
        }
        /// <summary>
        /// Read directly from the caller's thread rather than through the message slot, and usable
        /// only while the player exists, before Terminate.
        /// </summary>
        public double GetPosition()
        {
            return _audioPlayer.CurrentPosition;
        }
        /// <summary>
        /// Uses the same format as the playlist's log, prefixed "AudioPlayBackThread".
        /// </summary>
        private void Log(string message = null, [CallerMemberName] string functionName = null, string groupName = null, string id = null)
        {
            var threadId = Thread.CurrentThread.ManagedThreadId;
            string fName = null, gName = null, msg = null;

            if (!string.IsNullOrEmpty(functionName))
            {
                fName = $" => (F:{functionName})";
            }
            if (!string.IsNullOrEmpty(groupName))
            {
                gName = $" => (G:{groupName})";
            }
            if (!string.IsNullOrEmpty(message))
            {
                msg = $" => {message}";
            }

            if (string.IsNullOrEmpty(id))
                System.Diagnostics.Debug.WriteLine($"AudioPlayBackThread => ({threadId}){fName}{gName}{msg}");
            else
                System.Diagnostics.Debug.WriteLine($"AudioPlayBackThread => (Id: {id} -- {threadId}){fName}{gName}{msg}");
        }
        private void Terminate()
        {
            if (_audioPlayer != null)
            {
                // The handler is removed before Stop, so the stop cannot set Stopped after the
                // None that is set below.
                _audioPlayer.PlaybackEnded -= _audioPlayer_PlaybackEnded;
                _audioPlayer.Stop();
            }

            // None also makes the position timer end at its next tick.
            State = AudioPlaybackState.None;

            _audioPlayer?.Dispose();
            _audioPlayer = null;

            _audioBytes?.Close();
            _audioBytes?.Dispose();
            _audioBytes = null;

            _mre?.Dispose();
            _mre = null;

            _isTerminated = true;
        }
    }
}
