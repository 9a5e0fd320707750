/*
 * Describes one playable entry: a key, a file path, its current audio settings and, while the item
 * is active, the playback thread that the playlist attaches to it.
 */
using System.IO;

namespace WELVANOR.Core.Services.Audio.PlayList
{
    public class AudioItem
    {
        public string Key { get; }
        public string ExInfo1 { get; } = null;

        public string FileName { get; }

        public AudioSettingContext AudioSetting { get; set; }

        internal AudioPlaybackThread AudioPlayThread { get; set; } = null;
        /// <summary>
        /// False when no playback thread is attached, so an item that was terminated or never
        /// played reports not playing.
        /// </summary>
        public bool IsPlaying => AudioPlayThread?.State == AudioPlaybackState.Playing;

        public AudioItem(string key, string fileName, string exInfo1 = null)
        {
            Key = key;
            FileName = fileName;
            ExInfo1 = exInfo1;
        }
        /// <summary>
        /// Reads the whole file into memory on every call; a missing file makes the FileStream
        /// constructor throw.
        /// </summary>
        public MemoryStream GetAudioStream()
        {
            byte[] buffer = null;

            using (FileStream fileStream = new FileStream(FileName, FileMode.Open,
                                           FileAccess.Read, FileShare.Read))
            {
                using (BinaryReader binaryReader = new BinaryReader(fileStream))
                    buffer = binaryReader.ReadBytes((int)fileStream.Length);
            }

            // Callers receive a MemoryStream wrapping the file bytes, positioned at zero.
            return new MemoryStream(buffer);
        }
    }
}
