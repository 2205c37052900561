// Stand-in for NAudio's MediaFoundationReader, which needs Windows Media Foundation.
// Opens the address with HttpClient and decodes its MP3 with NLayer into IEEE float samples.
// A live stream has no end: Length is 0.
using System;
using System.IO;
using System.Net.Http;
using NLayer;

namespace NAudio.Wave
{
    /// <summary>
    /// Requests the address once the headers arrive and decodes the body forward only, as NLayer
    /// reads it. Unlike NAudio's reader, which can reposition its source, setting Position here
    /// always throws.
    /// </summary>
    public class MediaFoundationReader : WaveStream
    {
        private readonly HttpClient client = new HttpClient();
        private readonly HttpResponseMessage response;
        private readonly MpegFile decoder;
        private readonly WaveFormat waveFormat;
        private long position;

        public MediaFoundationReader(string url)
        {
            response = client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult();
            response.EnsureSuccessStatusCode();
            decoder = new MpegFile(new ForwardStream(response.Content.ReadAsStream()));
            waveFormat = WaveFormat.CreateIeeeFloatWaveFormat(decoder.SampleRate, decoder.Channels);
        }

        public override WaveFormat WaveFormat => waveFormat;

        public override long Length => 0;

        public override long Position
        {
            get => position;
            set => throw new NotSupportedException();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int read = decoder.ReadSamples(buffer, offset, count);
            position += read;
            return read;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                decoder.Dispose();
                response.Dispose();
                client.Dispose();
            }
            base.Dispose(disposing);
        }

        // NLayer asks a stream for its Position, which a network stream can't tell: this one counts what it has read.
        private class ForwardStream : Stream
        {
            private readonly Stream source;
            private long read;

            public ForwardStream(Stream source) => this.source = source;

            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => false;
            public override long Length => throw new NotSupportedException();
            public override long Position
            {
                get => read;
                set => throw new NotSupportedException();
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                int n = source.Read(buffer, offset, count);
                read += n;
                return n;
            }

            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
            public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        }
    }
}
