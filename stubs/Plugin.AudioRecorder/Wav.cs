// Stand-in for Plugin.AudioRecorder's WAV handling: reads and writes 16-bit PCM WAV files.
using System;
using System.IO;
using System.Text;

namespace Plugin.AudioRecorder
{
    internal static class Wav
    {
        /// <summary>The first channel of a 16-bit PCM WAV file, resampled to sampleRate.</summary>
        public static short[] ReadMono(string path, int sampleRate)
        {
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF")
                    throw new InvalidDataException($"{path} is not a WAV file");
                reader.ReadBytes(8);
                int channels = 1, rate = sampleRate, bits = 16;
                while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
                {
                    var id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    int size = reader.ReadInt32();
                    if (id == "fmt ")
                    {
                        var fmt = reader.ReadBytes(size);
                        channels = BitConverter.ToInt16(fmt, 2);
                        rate = BitConverter.ToInt32(fmt, 4);
                        bits = BitConverter.ToInt16(fmt, 14);
                    }
                    else if (id == "data")
                    {
                        if (bits != 16)
                            throw new InvalidDataException($"{path}: only 16-bit PCM is heard");
                        var data = reader.ReadBytes(size);
                        int frames = data.Length / (2 * channels);
                        var samples = new short[(int)((long)frames * sampleRate / rate)];
                        for (int i = 0; i < samples.Length; i++)
                            samples[i] = BitConverter.ToInt16(data, (int)((long)i * rate / sampleRate) * 2 * channels);
                        return samples;
                    }
                    else
                        reader.BaseStream.Seek(size + (size & 1), SeekOrigin.Current);
                }
                throw new InvalidDataException($"{path} has no data chunk");
            }
        }

        public static void WriteHeader(Stream stream, int sampleRate, int dataBytes)
        {
            var writer = new BinaryWriter(stream, Encoding.ASCII, true);
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            writer.Write(36 + dataBytes);
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            writer.Write(16);
            writer.Write((short)1);          // PCM
            writer.Write((short)1);          // mono
            writer.Write(sampleRate);
            writer.Write(sampleRate * 2);    // byte rate
            writer.Write((short)2);          // block align
            writer.Write((short)16);         // bits per sample
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(dataBytes);
            writer.Flush();
        }

        /// <summary>How long the file plays: its data size over its byte rate.</summary>
        public static TimeSpan Duration(string path)
        {
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                reader.ReadBytes(12);
                int byteRate = 0;
                while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
                {
                    var id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    int size = reader.ReadInt32();
                    if (id == "fmt ")
                    {
                        var fmt = reader.ReadBytes(size);
                        byteRate = BitConverter.ToInt32(fmt, 8);
                    }
                    else if (id == "data")
                        return byteRate > 0 ? TimeSpan.FromSeconds((double)size / byteRate) : TimeSpan.Zero;
                    else
                        reader.BaseStream.Seek(size + (size & 1), SeekOrigin.Current);
                }
                return TimeSpan.Zero;
            }
        }
    }
}
