// Stand-in for the Ogg decoding library that SoundHelper was written against: only the members
// Sound calls. NVorbis does the decoding; this turns its samples into 16-bit PCM.
using System;
using System.IO;
using NVorbis;

namespace OggDecoder
{
    /// <summary>
    /// Decodes a whole Ogg Vorbis stream on construction and reads back as 16-bit little-endian
    /// interleaved PCM. Unless leaveOpen is set, the input is closed once decoded.
    /// </summary>
    public class OggDecodeStream : MemoryStream
    {
        public OggDecodeStream(Stream input, bool leaveOpen)
        {
            using (var reader = new VorbisReader(input, !leaveOpen))
            {
                var samples = new float[reader.Channels * reader.SampleRate];
                int count;
                while ((count = reader.ReadSamples(samples, 0, samples.Length)) > 0)
                {
                    for (var i = 0; i < count; i++)
                    {
                        var sample = (short)Math.Round(Math.Max(-1f, Math.Min(1f, samples[i])) * short.MaxValue);
                        WriteByte((byte)sample);
                        WriteByte((byte)(sample >> 8));
                    }
                }
            }
            Position = 0;
        }
    }
}
