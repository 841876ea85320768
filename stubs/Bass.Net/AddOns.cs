// Stand-in for Bass.Net's mixer and effects add-ons (BassMix, BASS_FX): no registry serves them and their native libraries are not here; mixing is simulated in memory, nothing is heard.
using System.Globalization;

namespace Un4seen.Bass.AddOn.Mix
{
    public static class BassMix
    {
        public static int BASS_Mixer_StreamCreate(int freq, int chans, BASSFlag flags) => StandIn.CreateMixer(freq, chans, flags);
        public static bool BASS_Mixer_StreamAddChannel(int handle, int channel, BASSFlag flags) => StandIn.AddToMixer(handle, channel, flags);
        public static bool BASS_Mixer_ChannelRemove(int handle) => StandIn.RemoveFromMixer(handle);
        public static int BASS_Mixer_ChannelSetSync(int handle, BASSSync type, long param, SYNCPROC proc, IntPtr user) => StandIn.SetSync(handle, type, param, proc, user, mixer: true);
        public static bool BASS_Mixer_ChannelSetMatrix(int handle, float[,] matrix) => StandIn.SetMatrix(handle, matrix);
        public static BASSActive BASS_Mixer_ChannelIsActive(int handle) => StandIn.MixerChannelIsActive(handle);
        public static long BASS_Mixer_ChannelGetPosition(int handle) => StandIn.MixerChannelGetPosition(handle);
    }
}

namespace Un4seen.Bass.AddOn.Fx
{
    /// <summary>Dynamic amplification: raises quiet passages towards a target level.</summary>
    public sealed class BASS_BFX_DAMP
    {
        public float fTarget = 1f;   // target volume level (0 < x <= 1)
        public float fQuiet;         // level below which nothing is amplified
        public float fRate;          // amplification change per step
        public float fGain = 1f;     // amplification level
        public float fDelay;         // seconds before the level is raised

        public void Preset_Soft() => Set(0.92f, 0.02f, 0.01f, 1f, 0.5f);
        public void Preset_Medium() => Set(0.94f, 0.03f, 0.01f, 1.5f, 0.35f);
        public void Preset_Hard() => Set(0.98f, 0.04f, 0.02f, 2f, 0.2f);

        private void Set(float target, float quiet, float rate, float gain, float delay)
        {
            fTarget = target; fQuiet = quiet; fRate = rate; fGain = gain; fDelay = delay;
        }

        public override string ToString() => string.Create(CultureInfo.InvariantCulture,
            $"damp target={fTarget} quiet={fQuiet} rate={fRate} gain={fGain} delay={fDelay}");
    }

    /// <summary>Compressor: levels peaks above a threshold.</summary>
    public sealed class BASS_BFX_COMPRESSOR2
    {
        public float fGain;            // output gain, dB
        public float fThreshold;       // dB
        public float fRatio = 1f;
        public float fAttack;          // ms
        public float fRelease;         // ms

        public void Preset_Soft() => Set(2f, -15f, 2f, 1.2f, 400f);
        public void Preset_Medium() => Set(5f, -20f, 3f, 1f, 250f);
        public void Preset_Hard() => Set(7f, -25f, 4f, 1f, 150f);
        public void Preset_Hard2() => Set(10f, -30f, 6f, 0.5f, 100f);

        private void Set(float gain, float threshold, float ratio, float attack, float release)
        {
            fGain = gain; fThreshold = threshold; fRatio = ratio; fAttack = attack; fRelease = release;
        }

        public override string ToString() => string.Create(CultureInfo.InvariantCulture,
            $"compressor2 gain={fGain} threshold={fThreshold} ratio={fRatio} attack={fAttack} release={fRelease}");
    }
}
