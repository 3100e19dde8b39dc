/*
 * Checks that PlayClipCycle keeps a single looping source for a clip, even when it is asked twice
 * at different points. StopPlayCycleClip stops that source. Once the source table is cleared and
 * sound is off, no loop is made at all.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SoundTests : EngineTest
{
    static AudioSource[] Loops() { return So.und.GetComponents<AudioSource>().Where(s => s.loop).ToArray(); }

    [Fact]
    public void AGunfireClipLoopsOnceUntilStoppedAndNotAtAllWithSoundOff()
    {
        Startup.CreateGameController();
        So.und.PlayClipCycle("Sound/4_Fire/C2", Vector3.zero);
        So.und.PlayClipCycle("Sound/4_Fire/C2", Vector3.right);

        AudioSource loop = Assert.Single(Loops());
        Assert.True(loop.isPlaying);
        So.und.StopPlayCycleClip();
        Assert.False(loop.isPlaying);

        So.und.ClearMyAudioSourceHashtable();
        Engine.Step();
        Player._instance.ifSoundOn = false;
        So.und.PlayClipCycle("Sound/4_Fire/C2", Vector3.zero);
        Assert.Empty(Loops());
    }
}
