/*
 * Runs a keyed set of audio items from one background worker thread, so commands from any caller
 * are applied one at a time and in order. Each public command enqueues a message and sets the
 * ManualResetEvent gate; the worker wakes, drains the queue, looks each item up by key and
 * forwards the command to that item's own AudioPlaybackThread, which Play creates on first use.
 * Playback threads report back through IAudioPlayListEventTrigger, and the list re-raises those
 * reports as its public events. TerminateSelf ends every player and then the worker.
 */
using System.Threading;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Collections.Generic;
using WELVANOR.Core.Services.Audio.PlayList.Events;
using System.Linq;
using WELVANOR.Core.Services.Audio.Factories;
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

namespace WELVANOR.Core.Services.Audio.PlayList
{
    /// <summary>
    /// Commands the worker understands; None has no case in the dispatch switch, so such a message
    /// is dropped after its key lookup.
    /// </summary>
    public enum AudioPlayListMessageType
    {
        None,

        Play,
        Stop,
        Pause,
        Seek,
        ChangeSpeaker,
        Terminate,
        TerminateAllPlayersExceptThis,
        TerminateSelf,
        RemoveAudioItem
    }

    public class AudioPlayList : IAudioPlayList, IAudioPlayListEventTrigger
    {
        public event EventHandler<AudioPlayTimeChangedEventArgs> AudioPlayTimeChanged;
        void IAudioPlayListEventTrigger.OnAudioPlayTimeChanged(object sender, string id, double currentPlayTime)
        {
            // Only position reports can be switched off; state changes are always raised.
            if (_enableAudioPlayTimeChangedEvents == false) return;

            var eventHandler = AudioPlayTimeChanged?.Clone() as EventHandler<AudioPlayTimeChangedEventArgs>;
            // Subscribers run synchronously on the reporting thread, here the callback of a
            // playback thread's position timer.
            eventHandler?.Invoke(sender, new AudioPlayTimeChangedEventArgs(id, currentPlayTime));
        }

        public event EventHandler<AudioStateChangedEventArgs> AudioStateChanged;
        void IAudioPlayListEventTrigger.OnAudioStateChanged(object sender, string id, AudioPlaybackState oldState, AudioPlaybackState newState)
        {
            var eventHandler = AudioStateChanged?.Clone() as EventHandler<AudioStateChangedEventArgs>;
            // Called from a playback thread's State setter, so subscribers run on that playback
            // thread.
            eventHandler?.Invoke(sender, new AudioStateChangedEventArgs(id, oldState, newState));
        }

        /// <summary>
        /// Reads the dictionary from the caller's thread under the lock the worker takes to remove
        /// entries.
        /// </summary>
        public bool IsPlaying { get { lock (_audibles) return _audibles.Any(kvp => kvp.Value.IsPlaying); } }

        /// <summary>
        /// Set only by TerminateSelfInner on the worker, and read by the worker loop.
        /// </summary>
        private bool _shouldTerminate { get; set; }
        bool IAudioPlayListEventTrigger.EnableAudioPlayTimeChangedEvents { get => _enableAudioPlayTimeChangedEvents; set => _enableAudioPlayTimeChangedEvents = value; }

        /// <summary>
        /// Gate the worker waits on; SendMessage sets it after each enqueue, and the worker resets
        /// it before each drain.
        /// </summary>
        private ManualResetEvent _synchronizer;
        private const string _threadName = "WELVANOR.AudioPlayListThread";
        private bool _enableAudioPlayTimeChangedEvents = true;
        private ConcurrentQueue<AudioPlayListMessage> _audioMessageQueue;
        private IAudioPlayerFactory _audioPlayerFactory;
        private Thread _thread;
        /// <summary>
        /// Items by key; the constructor adds every entry, and afterwards only RemoveAudioItemInner
        /// changes the dictionary, by removing entries.
        /// </summary>
        private Dictionary<string, AudioItem> _audibles;

        public AudioPlayList(IAudioPlayerFactory audioPlayerFactory, List<AudioItem> audibles)
        {
            _synchronizer = new ManualResetEvent(false);
            _audioMessageQueue = new ConcurrentQueue<AudioPlayListMessage>();
            _audibles = new Dictionary<string, AudioItem>();
            // A duplicate key throws ArgumentException here, before the worker thread is started.
            audibles.ForEach(audible => _audibles.Add(audible.Key, audible));
            _audioPlayerFactory = audioPlayerFactory;
            _shouldTerminate = false;

            _thread = new Thread(new ParameterizedThreadStart(ThreadMain));
            _thread.Name = _threadName;
            // Background thread, so it does not keep the process alive if TerminateSelf is never
            // sent.
            _thread.IsBackground = true;
            _thread.Start();
        }
        /// <summary>
        /// Returns once the message is queued and the gate is set; the worker applies it later, so
        /// awaiting any command does not mean it has taken effect.
        /// </summary>
        private async Task SendMessage(AudioPlayListMessage message)
        {
            Log($"Incoming message: {message.AudioPlayListMessageType}");

            _audioMessageQueue.Enqueue(message);

            Log($"Message Queued: {message.AudioPlayListMessageType}");

            Log($"Opening gate for message: {message.AudioPlayListMessageType}");

            // Set returns false only when signalling fails; the loop then retries every 100 ms,
            // blocking the caller's thread in the meantime.
            while (!_synchronizer.Set())
            {
                Log($"Synchronizer: Master, SET failed for message:{message.AudioPlayListMessageType} !!!. Will repeat SET operation until I get TRUE set result with 100 milliseconds interval");
                Thread.Sleep(100);
            }

            await Task.CompletedTask;
        }
        public async Task RemoveAudioItem(string key)
        {
            await SendMessage(new AudioPlayListMessage(key, AudioPlayListMessageType.RemoveAudioItem));
        }
        /// <summary>
        /// audioSetting must be non-null: the worker passes it on to the item's playback thread,
        /// which reads its StartPosition.
        /// </summary>
        public async Task Play(string key, AudioSettingContext audioSetting)
        {
            await SendMessage(new AudioPlayListMessage(key, AudioPlayListMessageType.Play, audioSetting));
        }
        public async Task Stop(string key)
        {
            await SendMessage(new AudioPlayListMessage(key, AudioPlayListMessageType.Stop));
            await Task.CompletedTask;
        }
        public async Task Pause(string key)
        {
            await SendMessage(new AudioPlayListMessage(key, AudioPlayListMessageType.Pause));
            await Task.CompletedTask;
        }
        public async Task Seek(string key, double positionAsDouble)
        {
            await SendMessage(new AudioPlayListMessage(key, AudioPlayListMessageType.Seek, positionAsDouble));
        }
        public async Task ChangeSpeaker(string key, OutputSpeakerType speakerType)
        {
            await SendMessage(new AudioPlayListMessage(key, AudioPlayListMessageType.ChangeSpeaker, speakerType));
        }
        public async Task Terminate(string key)
        {
            await SendMessage(new AudioPlayListMessage(key, AudioPlayListMessageType.Terminate));
            await Task.CompletedTask;
        }
        public async Task TerminateAllPlayersExceptThis(string key)
        {
            await SendMessage(new AudioPlayListMessage(key, AudioPlayListMessageType.TerminateAllPlayersExceptThis));
            await Task.CompletedTask;
        }
        public async Task TerminateSelf()
        {
            await SendMessage(new AudioPlayListMessage(null, AudioPlayListMessageType.TerminateSelf));
        }
        public double GetPosition(string key)
        {
            // Reads the item's player from the caller's thread; an unknown key throws
            // KeyNotFoundException, and an item with no playback thread reports 0.
            lock (_audibles) return _audibles[key].AudioPlayThread?.GetPosition() ?? 0;
        }

        /// <summary>
        /// async void so it can serve as a thread start; any exception from the loop ends up here
        /// and is only logged, which ends the worker.
        /// </summary>
        private async void ThreadMain(object parameter)
        {
            try
            {
                await Main();
            }
            catch (Exception e)
            {
                Log($"ERROR: {e}");
            }
        }
        private async Task Main()
        {
            Log();
            Log($"Before Entering Thread Loop");
            // Each pass blocks on the gate and then handles every queued message, until
            // TerminateSelf sets the flag.
            while (!_shouldTerminate)
            {
                Log("Waiting over gate inside loop...");

                if (_synchronizer.WaitOne(Timeout.Infinite))
                {
                    Log("Resetting gate lock before processing the message queue...", null);

                    // Reset before the drain, so a message enqueued during it sets the gate again.
                    _synchronizer.Reset();

                    await ProcessMessageQueue();

                    // TerminateSelf disposes the synchronizer and sets it to null.
                    if (_shouldTerminate)
                    {
                        Log($"Detected ```Can't Continue Flag``` Breaking out of LOOP !!");
                        break;
                    }
                }
                else
                {
                    Log("Synchronizer WAIT ONE FAILED!!!");
                }
            }

            Log($"Thread terminated naturally", null);

            await Task.CompletedTask;
        }
        private async Task ProcessMessageQueue()
        {
            Log("Message queue log starting.");
            Log($"Items in queue: {_audioMessageQueue.Count}");

            // Messages queued behind TerminateSelf in the same drain are still dispatched, because
            // the loop checks the flag only once the queue is empty.
            while (_audioMessageQueue.Count > 0)
            {
                if (_audioMessageQueue.TryDequeue(out var message))
                {
                    Log($"Message found. Message Type: {message.AudioPlayListMessageType}");

                    AudioItem audioItem = null;
                    // Only TerminateSelf carries a null key; a message for a key that is not (or no
                    // longer) in the list is skipped.
                    if (message.Key != null && !_audibles.TryGetValue(message.Key, out audioItem))
                    {
                        continue;
                    }

                    // Each handler runs on the worker; a handler that waits on a busy playback
                    // thread holds up every later message.
                    switch (message.AudioPlayListMessageType)
                    {
                        case AudioPlayListMessageType.Play:
                            await PlayInner(audioItem, message.Arguments);
                            break;

                        case AudioPlayListMessageType.Stop:
                            await StopInner(audioItem);
                            break;

                        case AudioPlayListMessageType.TerminateAllPlayersExceptThis:
                            await TerminateAllPlayersExceptThis(audioItem);
                            break;

                        case AudioPlayListMessageType.Pause:
                            await PauseInner(audioItem);
                            break;

                        case AudioPlayListMessageType.Seek:
                            await SeekInner(audioItem, message.Arguments);
                            break;

                        case AudioPlayListMessageType.ChangeSpeaker:
                            await ChangeSpeakerInner(audioItem, message.Arguments);
                            break;

                        case AudioPlayListMessageType.RemoveAudioItem:
                            await RemoveAudioItemInner(audioItem);
                            break;

                        case AudioPlayListMessageType.Terminate:
                            await TerminateInner(audioItem);
                            break;

                        case AudioPlayListMessageType.TerminateSelf:
                            await TerminateSelfInner();
                            break;
                    }
                }
            }

            await Task.CompletedTask;
        }
        /// <summary>
        /// Ends the item's playback thread, then removes the item under the lock, so later messages
        /// for the key are skipped by the dispatch lookup.
        /// </summary>
        private async Task RemoveAudioItemInner(AudioItem item)
        {
            await TerminateInner(item);

            while (item.IsPlaying)
            {
                await Task.Delay(100);
            }

            lock (_audibles) _audibles.Remove(item.Key);

            await Task.CompletedTask;
        }
        private async Task PlayInner(AudioItem item, params object[] arguments)
        {
            // Stored on the item before the playback thread exists, because that thread's
            // constructor builds its player from item.AudioSetting.
            item.AudioSetting = arguments[0] as AudioSettingContext;

            // The thread, and with it the player and speaker, is created once; a later Play reuses
            // it, and only the new setting's StartPosition takes effect.
            if (item.AudioPlayThread == null)
            {
                item.AudioPlayThread = new AudioPlaybackThread(this, _audioPlayerFactory, item);
            }

            // Blocks until the playback thread has taken its previous message.
            item.AudioPlayThread.SendMessage(AudioPlaybackMessageType.Play, arguments);
            await Task.CompletedTask;
        }
        /// <summary>
        /// Stop, Pause, Seek, ChangeSpeaker and Terminate do nothing if the item has no player
        /// thread (Play never sent, or terminated); the next Play starts from its own settings.
        /// </summary>
        private async Task StopInner(AudioItem item)
        {
            item.AudioPlayThread?.SendMessage(AudioPlaybackMessageType.Stop);
            await Task.CompletedTask;
        }
        private async Task TerminateAllPlayersExceptThis(AudioItem item)
        {
            // Each other item's thread is sent Terminate and its reference is dropped, so that
            // item's next Play builds a fresh thread and reloads the file; keys are compared
            // ordinally.
            foreach (var audiable in _audibles)
            {
                if (string.Equals(audiable.Key, item.Key) == false)
                {
                    audiable.Value.AudioPlayThread?.SendMessage(AudioPlaybackMessageType.Terminate);
                    audiable.Value.AudioPlayThread = null;
                }
            }

            await Task.CompletedTask;
        }
        private async Task PauseInner(AudioItem item)
        {
            item.AudioPlayThread?.SendMessage(AudioPlaybackMessageType.Pause);
            await Task.CompletedTask;
        }
        private async Task SeekInner(AudioItem item, params object[] arguments)
        {
            item.AudioPlayThread?.SendMessage(AudioPlaybackMessageType.Seek, arguments);
            await Task.CompletedTask;
        }
        private async Task ChangeSpeakerInner(AudioItem audioItem, params object[] arguments)
        {
            audioItem.AudioPlayThread?.SendMessage(AudioPlaybackMessageType.ChangeSpeaker, arguments);
            await Task.CompletedTask;
        }
        private async Task TerminateInner(AudioItem item)
        {
            item.AudioPlayThread?.SendMessage(AudioPlaybackMessageType.Terminate);
            // Dropping the reference right after sending Terminate keeps any further message from
            // reaching the terminated thread; the next Play starts a new one.
            item.AudioPlayThread = null;
            await Task.CompletedTask;
        }
        private async Task TerminateSelfInner()
        {
            // Main checks this once the current drain ends and then leaves its loop.
            _shouldTerminate = true;

            foreach (var audible in _audibles)
            {
                audible.Value.AudioPlayThread?.SendMessage(AudioPlaybackMessageType.Terminate);
                audible.Value.AudioPlayThread = null;
            }

            _synchronizer.Dispose();
            _synchronizer = null;

            await Task.CompletedTask;
        }
        /// <summary>
        /// Writes to debug output as "AudioPlayList =&gt; (thread id) =&gt; (F:caller) =&gt;
        /// message"; for example, Log("x") from Main on thread 7 gives "AudioPlayList =&gt; (7)
        /// =&gt; (F:Main) =&gt; x", and calls that pass null as functionName leave out the F part.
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
                System.Diagnostics.Debug.WriteLine($"AudioPlayList => ({threadId}){fName}{gName}{msg}");
            else
                System.Diagnostics.Debug.WriteLine($"AudioPlayList => (Id: {id} -- {threadId}){fName}{gName}{msg}");
        }
    }
}
