
/*
 * Defines an abstract sound player. Its volume levels are ordinary per-instance values, but the
 * music and effects on/off switches are read from and written to the current player in
 * GlobalVariables, so they follow whichever player is active. Subclasses supply all actual
 * playback.
 */
namespace WelmeZo
{
    public abstract class AudioPlayer
    {
        public virtual float MusicVolume { get; set; } = 0.5f;   // 0 = Silent, 1 = Full Volume
        public virtual float EffectsVolume { get; set; } = 1f;
        /// <summary>
        /// No initializer, so this starts at 0 until a subclass or caller sets it.
        /// </summary>
        public virtual float BackgroundMusicVolume { get; set; }

        /// <summary>
        /// With no current player the getter reports false and the setter drops the value, so a
        /// toggle made before a player exists is not kept anywhere.
        /// </summary>
        public virtual bool MusicOn
        {
            get
            {
                if (GlobalVariables.CurrentPlayer == null)
                    return false;
                return GlobalVariables.CurrentPlayer.BackgroundMusic;

            }
            set
            {
                if (GlobalVariables.CurrentPlayer != null)
                GlobalVariables.CurrentPlayer.BackgroundMusic = value;
            }
        }
        /// <summary>
        /// Same player-backed rule as MusicOn, but for the player's EffectMusic flag.
        /// </summary>
        public virtual bool EffectsOn
        {
            get
            {
                if (GlobalVariables.CurrentPlayer == null)
                    return false;
                return GlobalVariables.CurrentPlayer.EffectMusic;
            }
            set
            {
                if (GlobalVariables.CurrentPlayer != null)
                    GlobalVariables.CurrentPlayer.EffectMusic = value;
            }
        }

        public abstract void PlayBackgroundMusic(string filename);
        public abstract void PlayBackgroundMusic();
        public abstract void StopBackgroundMusic();
        public abstract void SuspendBackgroundMusic();
        public abstract void RestoreBackgroundMusic();
        public abstract void RestartBackgroundMusic();
        public abstract void PlaySound(string filename);
        public abstract void PlayLongSound(string filename);

        /// <summary>
        /// By default system sounds go through the ordinary effect path; a subclass can override
        /// this to treat them separately.
        /// </summary>
        public virtual void PlaySystemSound(string filename)
        {
            PlaySound(filename);
        }

        public abstract void StopPlayingSounds();
    }
}
