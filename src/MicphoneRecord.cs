/*
 * StartRecord fills the clip field and StopRecord needs it, returning at once when no recording
 * was started. StopRecord reads how far the microphone got, stops it, copies the clip's samples
 * and writes a RIFF header followed by one 16-bit sample per value.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Records from the default microphone; StopRecord writes what was recorded as a 16-bit PCM WAV. A
/// relative path is taken under Application.persistentDataPath.
/// </summary>
public class MicphoneRecord : TTSingleton<MicphoneRecord>
{
    public int maxSeconds = 60;
    public int frequency = 8000;
    private AudioClip clip;

    public void StartRecord()
    {
        if (Microphone.IsRecording(null)) Microphone.End(null);
        clip = Microphone.Start(null, false, maxSeconds, frequency);
    }

    public void StopRecord(string path)
    {
        if (clip == null) return;
        // The position has to be read before End, because it counts the samples per channel
        // recorded so far.
        int count = Microphone.GetPosition(null);
        Microphone.End(null);
        float[] samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);
        // This turns the count into interleaved values, capped at the buffer size. For example, 3
        // seconds of 8000 Hz mono gives 24000 values and 48000 data bytes.
        count = Math.Min(count * clip.channels, samples.Length);
        path = Path.Combine(Application.persistentDataPath, path);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (BinaryWriter w = new BinaryWriter(File.Create(path)))
        {
            w.Write(new[] { 'R', 'I', 'F', 'F' });
            // The RIFF size is 36 plus the data bytes, so 48000 data bytes gives 48036.
            w.Write(36 + count * 2);
            w.Write(new[] { 'W', 'A', 'V', 'E', 'f', 'm', 't', ' ' });
            w.Write(16);
            w.Write((short)1);
            w.Write((short)clip.channels);
            w.Write(clip.frequency);
            w.Write(clip.frequency * clip.channels * 2);
            w.Write((short)(clip.channels * 2));
            w.Write((short)16);
            w.Write(new[] { 'd', 'a', 't', 'a' });
            w.Write(count * 2);
            // Each sample is clamped to [-1, 1] and scaled, so -1 becomes -32767.
            for (int i = 0; i < count; i++) w.Write((short)(Mathf.Clamp(samples[i], -1f, 1f) * short.MaxValue));
        }
        clip = null;
    }
}
