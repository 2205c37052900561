using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace RadioClient.Tests;

// The radio client as a user runs it: in a pseudo-terminal, in a fresh working folder, its stations
// reached through the stand-in server (serving tone.mp3 as fip-hifi.aac and jazz.mp3) on a free port.
sealed class Radio : IDisposable
{
    public const string Menu = "Pour fermer, pressez [Espace].";
    public const string F1 = "\eOP", F2 = "\eOQ", F9 = "\e[20~", Up = "\e[A", Down = "\e[B";

    /// <summary>
    /// Built as the object is, before the constructor body, so both processes can take it as their
    /// working folder; each Radio gets its own.
    /// </summary>
    public readonly string Work = Directory.CreateTempSubdirectory("radio").FullName;
    private readonly Process server, program;
    private readonly StringBuilder screen = new();
    /// <summary>
    /// Offset in screen just past the last text found. It only grows, so text shown before a step
    /// cannot satisfy a wait after it.
    /// </summary>
    private int seen;

    public Radio()
    {
        string served = Directory.CreateDirectory(Path.Combine(Work, "served")).FullName;
        foreach (string name in new[] { "fip-hifi.aac", "jazz.mp3" })
            File.Copy(Path.Combine(AppContext.BaseDirectory, "tone.mp3"), Path.Combine(served, name));

        // Port 0 lets the system pick a free port, which the probe gives back so the server can
        // bind it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = Start("dotnet", Dll("RadioServer"), served, port.ToString());
        // Blocks until the server has printed its first line, which it does after Start, so the
        // client's first request finds it listening.
        server.StandardOutput.ReadLine(); // "Serving ...": it listens

        // script runs the client in a pseudo-terminal; -e makes its exit code the client's, which
        // ExitCode reads, and -f flushes output as it comes.
        program = Start("script", "-qfec", $"dotnet '{Dll("RadioClient")}'", "/dev/null");
        // Keeps draining the output so the client never blocks on a full pipe; the lock shares
        // screen with WaitFor on the test thread.
        Task.Run(() =>
        {
            var buffer = new char[4096];
            int read;
            while ((read = program.StandardOutput.Read(buffer, 0, buffer.Length)) > 0)
                lock (screen)
                    screen.Append(buffer, 0, read);
        });

        Process Start(string file, params string[] arguments)
        {
            var start = new ProcessStartInfo(file, arguments)
            {
                WorkingDirectory = Work,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            start.Environment["TERM"] = "xterm";
            start.Environment["http_proxy"] = $"http://127.0.0.1:{port}";
            start.Environment["WAVEOUT_FILE"] = WaveOutFile;
            return Process.Start(start)!;
        }
    }

    /// <summary>
    /// On Linux the Windows path is not rooted, so Combine appends it as one file name inside Work,
    /// the client's working folder.
    /// </summary>
    public string ListFile => Path.Combine(Work, @"C:\RadioClient\connexion.dp");

    public string WaveOutFile => Path.Combine(Work, "out.wav");

    /// <summary>
    /// The xterm escape that sets the window title, ended by BEL.
    /// </summary>
    public static string Title(string text) => $"\e]0;{text}\a";

    private static string Dll(string name) => Path.Combine(AppContext.BaseDirectory, name + ".dll");

    public void Type(string keys)
    {
        program.StandardInput.Write(keys);
        program.StandardInput.Flush();
    }

    // Waits for each text in turn, each after the one before, past all that was waited for until now.
    public void WaitFor(params string[] texts)
    {
        foreach (string text in texts)
        {
            var clock = Stopwatch.StartNew();
            while (true)
            {
                lock (screen)
                {
                    // Searching from seen: with screen "[F1] [F2]" and seen 4, "[F1]" is not found
                    // again, while "[F2]" moves seen to 9.
                    int at = screen.ToString().IndexOf(text, seen, StringComparison.Ordinal);
                    if (at >= 0)
                    {
                        seen = at + text.Length;
                        break;
                    }
                    if (clock.Elapsed > TimeSpan.FromSeconds(20))
                        Assert.Fail($"\"{text}\" did not show. The screen:\n{screen}");
                }
                // Sleeps outside the lock so the reader task can append meanwhile.
                Thread.Sleep(50);
            }
        }
    }

    public int ExitCode()
    {
        Assert.True(program.WaitForExit(20000), $"The program did not end. The screen:\n{screen}");
        return program.ExitCode;
    }

    public void Dispose()
    {
        // Kills the whole trees, script and the dotnet it started, before Work is deleted.
        program.Kill(true);
        server.Kill(true);
        Directory.Delete(Work, true);
    }
}
