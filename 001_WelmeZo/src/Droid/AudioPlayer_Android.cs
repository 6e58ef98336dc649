/*
 * Keeps one looping MediaPlayer for the music and a list of players for effects still sounding.
 * Each player is built from a file under the Sounds asset folder. It is released when stopped or,
 * for an effect, when it finishes.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Media;

namespace WelmeZo.Droid
{
    // Plays the game's background music and sound effects with Android's MediaPlayer.
    public class AudioPlayer_Android : AudioPlayer
    {
        const string DefaultMusic = "BackgroundMusic.mp3";

        readonly List<MediaPlayer> Sounds = new List<MediaPlayer>();
        MediaPlayer Music;
        bool MusicSuspended;
        readonly Context context;

        public AudioPlayer_Android(Context context)
        {
            this.context = context;
        }

        public override void PlayBackgroundMusic(string filename)
        {
            // The old track is always stopped first, so with music switched off the call leaves
            // nothing playing.
            StopBackgroundMusic();
            if (!MusicOn)
                return;
            Music = Create(filename, MusicVolume);
            Music.Looping = true;
            Music.Start();
        }

        public override void PlayBackgroundMusic()
        {
            PlayBackgroundMusic(DefaultMusic);
        }

        public override void StopBackgroundMusic()
        {
            // Clearing the flag here keeps RestoreBackgroundMusic from restarting a player that
            // has been released.
            MusicSuspended = false;
            if (Music == null)
                return;
            Music.Stop();
            Music.Release();
            Music = null;
        }

        public override void SuspendBackgroundMusic()
        {
            if (Music != null && Music.IsPlaying)
            {
                Music.Pause();
                MusicSuspended = true;
            }
        }

        public override void RestoreBackgroundMusic()
        {
            // Only music paused by SuspendBackgroundMusic is resumed, and only while music is
            // still on.
            if (MusicSuspended && MusicOn)
                Music.Start();
            MusicSuspended = false;
        }

        public override void RestartBackgroundMusic()
        {
            PlayBackgroundMusic();
        }

        public override void PlaySound(string filename)
        {
            if (EffectsOn)
                Play(filename);
        }

        public override void PlayLongSound(string filename)
        {
            PlaySound(filename);
        }

        public override void StopPlayingSounds()
        {
            lock (Sounds)
            {
                foreach (var sound in Sounds)
                {
                    sound.Stop();
                    sound.Release();
                }
                Sounds.Clear();
            }
        }

        void Play(string filename)
        {
            var sound = Create(filename, EffectsVolume);
            // The lock guards the list shared with StopPlayingSounds. Remove succeeds only if
            // StopPlayingSounds has not already released this player, so each player is released
            // once.
            sound.Completion += (sender, e) =>
            {
                lock (Sounds)
                {
                    if (Sounds.Remove(sound))
                        sound.Release();
                }
            };
            lock (Sounds)
            {
                Sounds.Add(sound);
            }
            sound.Start();
        }

        MediaPlayer Create(string filename, float volume)
        {
            var player = new MediaPlayer();
            using (var fd = context.Assets.OpenFd("Sounds/" + filename))
                player.SetDataSource(fd.FileDescriptor, fd.StartOffset, fd.Length);
            // Prepare loads the file before returning, so the player can start at once.
            player.Prepare();
            player.SetVolume(volume, volume);
            return player;
        }
    }
}
