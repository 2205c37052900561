// Stand-in for NAudio's WaveOutEvent, which plays on the Windows sound device (winmm).
// Plays on a background thread at the pace of a sound card: a block of about 100 ms every 100 ms.
// Where the setting WAVEOUT_FILE names a file, what it plays is written there as WAV.
using System;
using System.Threading;

namespace NAudio.Wave
{
    public class WaveOutEvent : IDisposable
    {
        private const int LatencyMilliseconds = 100;

        private IWaveProvider source;
        private Thread thread;
        private volatile bool stopping;

        public void Init(IWaveProvider waveProvider)
        {
            source = waveProvider;
        }

        public void Play()
        {
            thread = new Thread(PlayBlocks) { IsBackground = true };
            thread.Start();
        }

        private void PlayBlocks()
        {
            string path = Environment.GetEnvironmentVariable("WAVEOUT_FILE");
            using (var writer = string.IsNullOrEmpty(path) ? null : new WaveFileWriter(path, source.WaveFormat))
            {
                var buffer = new byte[source.WaveFormat.ConvertLatencyToByteSize(LatencyMilliseconds)];
                // A source that throws ends playing silently here, whereas NAudio's WaveOutEvent
                // raises PlaybackStopped with the exception.
                try
                {
                    while (!stopping)
                    {
                        int read = source.Read(buffer, 0, buffer.Length);
                        writer?.Write(buffer, 0, read);
                        Thread.Sleep(LatencyMilliseconds);
                    }
                }
                catch (Exception)
                {
                    // as a sound device does, a source that fails ends the playing, not the program
                }
            }
        }

        public void Dispose()
        {
            stopping = true;
            thread?.Join();
            thread = null;
        }
    }
}
