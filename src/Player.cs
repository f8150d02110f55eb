namespace ShadowMapping
{
    public partial class ShadowMappingGame
    {
        public partial class Player
        {
            /// <summary>
            /// Sets the volume of the "Music" category, which every cue of the sound bank plays in.
            /// </summary>
            public void SetVolume(float volume)
            {
                category.SetVolume(volume);
            }

            /// <summary>
            /// Gets the named cue from the sound bank, keeps it as the music and plays it.
            /// </summary>
            public void PlayBGM(string name)
            {
                bgm = soundBank.GetCue(name);
                bgm.Play();
            }

            /// <summary>
            /// Pauses the music cue; before the first PlayBGM there is none.
            /// </summary>
            public void PauseBGM()
            {
                if (bgm != null)
                {
                    bgm.Pause();
                }
            }
        }
    }
}
