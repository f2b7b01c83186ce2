using System;
using System.Collections.Generic;
using System.Reflection;
using ChaseCameraSample;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Particle3DSample;
using Xunit;

namespace Honor_in_Vengeance.Tests
{
    /// <summary>
    /// The rules the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void Xact_VolumeTurnsACueDownAndOneShotsEndWhileLoopsGoOn()
        {
            GameHarness.Run(h => Scenario(h));
            IEnumerable<int> Scenario(GameHarness h)
            {
                yield return 2;
                AudioEngine engine = h.Get<AudioEngine>("engine");
                SoundBank soundBank = h.Get<SoundBank>("soundBank");
                Cue shot = soundBank.GetCue("woklaser");
                shot.Play();
                Assert.InRange(WaveVolume(shot), 0.99f, 1.02f);
                shot.SetVariable("Volume", -21.0f);
                engine.Update();
                Assert.InRange(WaveVolume(shot) / MathF.Pow(10, -21.0f / 20), 0.99f, 1.02f);
                Cue oneShot = soundBank.GetCue("menumove");
                Cue loop = soundBank.GetCue("menumusic");
                oneShot.Play();
                loop.Play();
                Assert.True(oneShot.IsPlaying);
                yield return 150;
                Assert.False(oneShot.IsPlaying);
                Assert.True(loop.IsPlaying);
            }
        }

        static float WaveVolume(Cue cue)
        {
            const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
            object sound = typeof(Cue).GetField("_curSound", Private).GetValue(cue);
            return ((SoundEffectInstance)sound.GetType().GetField("_wave", Private).GetValue(sound)).Volume;
        }
    }
}
