// Stand-in for SavWav (the SavWav script): writes a clip's samples to a 16-bit PCM WAV file, adding ".wav"
// to the name if it lacks it and creating the folder.
using System;
using System.IO;
using System.Text;
using UnityEngine;

public static class SavWav
{
    public static bool Save(string filename, AudioClip clip)
    {
        if (!filename.EndsWith(".wav", StringComparison.OrdinalIgnoreCase)) filename += ".wav";
        string directory = Path.GetDirectoryName(filename);
        if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);

        var samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);
        int dataSize = samples.Length * 2;

        using (var writer = new BinaryWriter(File.Create(filename)))
        {
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            writer.Write(36 + dataSize);
            writer.Write(Encoding.ASCII.GetBytes("WAVE"));
            writer.Write(Encoding.ASCII.GetBytes("fmt "));
            writer.Write(16);
            writer.Write((ushort)1);
            writer.Write((ushort)clip.channels);
            writer.Write(clip.frequency);
            writer.Write(clip.frequency * clip.channels * 2);
            writer.Write((ushort)(clip.channels * 2));
            writer.Write((ushort)16);
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(dataSize);
            foreach (float sample in samples)
            {
                writer.Write((short)(Math.Clamp(sample, -1f, 1f) * 32767f));
            }
        }
        return true;
    }
}
