/*
 * Checks that pressing A on the title starts the bgm_select cue, then, inside a draw, that the
 * shoot sound effect plays and that the player's PauseBGM pauses that same cue.
 */
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace ShadowMapping.Tests
{
    public class SoundTests
    {
        [Fact]
        public void Sound_EffectsPlayAndTheMusicCuePlaysAndPauses()
        {
            if (ChildProcess.RunElsewhere(this))
            {
                return;
            }
            using (GameRun run = new GameRun())
            {
                run.ToTitle();
                run.Press(Pad.A);
                Cue music = run.Music();
                Assert.Equal("bgm_select", music.Name);
                Assert.True(music.IsPlaying);

                bool played = false;
                // Both calls are made inside InDraw; played is captured by the lambda and asserted
                // only after it returns.
                run.InDraw(device =>
                {
                    played = run.Get<SoundEffect>("se_shoot").Play();
                    run.Get<ShadowMappingGame.Player>("player").PauseBGM();
                });
                Assert.True(played);
                Assert.True(music.IsPaused);
            }
        }
    }
}
