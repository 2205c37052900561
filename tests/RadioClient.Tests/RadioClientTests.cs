using NAudio.Wave;
using Xunit;
using static RadioClient.Tests.Radio;

namespace RadioClient.Tests;

public class RadioClientTests
{
    [Fact]
    public void StartShowsTheMenuAndSpaceCloses()
    {
        using var radio = new Radio();
        radio.WaitFor("France Inter", "[F1]", "FIP", "[F2]", "France Bleu Provence", "[F3]", "Radio Nova", "[F4]",
            "Radio Zinzine", "[F5]", "[G]", "[N]", "[B]", Menu);
        radio.Type(" ");
        Assert.Equal(0, radio.ExitCode());
    }
}
