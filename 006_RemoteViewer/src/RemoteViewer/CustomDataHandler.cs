using System;
using System.Collections.Generic;
using System.IO;
using System.Media;
using System.Text;
using System.Text.RegularExpressions;
using ImageViewer;

namespace SquadManagerRemoteViewer
{
    /*
     * Handles the custom messages of the server: sounds are announced as "sound_NAME" or "sound_NAME_loop"
     * with a placeholder byte; a sound that isn't known yet is requested from the server (RequestForward),
     * which answers with the same message carrying the sound file. "sound_stop" stops the sound.
     */
    public class CustomDataHandler : ICustomDataHandler
    {
        public delegate void MessageHandler(string msg);

        public event MessageHandler SoundError;
        public event MessageHandler RequestForward;

        private static Regex soundRegEx = new Regex("^sound_(?<NAME>.+?)(?<LOOP>_loop)?$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private Dictionary<string, byte[]> sounds = new Dictionary<string, byte[]>();
        private SoundPlayer player;

        public void handleData(string messageName, byte[] messageData)
        {
            if (messageName == "sound_stop")
            {
                stopSound();
                return;
            }

            Match soundMatch = soundRegEx.Match(messageName);
            if (!soundMatch.Success)
            {
                return;
            }

            string name = soundMatch.Groups["NAME"].Value;
            bool loop = soundMatch.Groups["LOOP"].Success;
            byte[] sound;

            lock (sounds)
            {
                // more than the placeholder byte: the server sent the sound file itself
                if (messageData != null && messageData.Length > 1)
                {
                    sounds[name] = messageData;
                }
                sounds.TryGetValue(name, out sound);
            }

            if (sound == null)
            {
                if (RequestForward != null)
                {
                    RequestForward(messageName);
                }
                return;
            }

            playSound(sound, loop);
        }

        private void playSound(byte[] sound, bool loop)
        {
            lock (this)
            {
                stopSound();
                try
                {
                    // SoundPlayer plays WAV only (Mono doesn't report other data, so it's checked here)
                    if (sound.Length < 12 || Encoding.ASCII.GetString(sound, 0, 4) != "RIFF" || Encoding.ASCII.GetString(sound, 8, 4) != "WAVE")
                    {
                        throw new InvalidOperationException("Keine WAV-Datei.");
                    }
                    player = new SoundPlayer(new MemoryStream(sound));
                    player.Load();
                    if (loop)
                    {
                        player.PlayLooping();
                    }
                    else
                    {
                        player.Play();
                    }
                }
                catch (Exception ex)
                {
                    player = null;
                    if (SoundError != null)
                    {
                        SoundError(ex.Message);
                    }
                }
            }
        }

        private void stopSound()
        {
            lock (this)
            {
                if (player != null)
                {
                    player.Stop();
                    player.Dispose();
                    player = null;
                }
            }
        }
    }
}
