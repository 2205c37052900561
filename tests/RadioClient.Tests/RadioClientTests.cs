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
        // Waited for in this order, so the menu must show each key after its station.
        radio.WaitFor("France Inter", "[F1]", "FIP", "[F2]", "France Bleu Provence", "[F3]", "Radio Nova", "[F4]",
            "Radio Zinzine", "[F5]", "[G]", "[N]", "[B]", Menu);
        radio.Type(" ");
        Assert.Equal(0, radio.ExitCode());
    }

    [Fact]
    public void PresetStationPlaysAndTheArrowsSetTheVolume()
    {
        using var radio = new Radio();
        radio.WaitFor(Menu);
        radio.Type(F2);
        // Connecting sets the title, which the next waits follow.
        radio.WaitFor("Vous êtes connecté à FIP !", Title("Connected - FIP"));
        // Two steps up give 52% and one down gives 51%, so the volume must start at 50% and move
        // by 1% per arrow.
        radio.Type(Up + Up);
        radio.WaitFor(Title("Volume = 52%"));
        radio.Type(Down);
        radio.WaitFor(Title("Volume = 51%"));
        // Lets the background player write some blocks to the WAV before Space stops it.
        Thread.Sleep(500); // let it play
        radio.Type(" ");
        // A new Menu past the one already seen, shown once playing has stopped.
        radio.WaitFor(Menu);

        using var played = new WaveFileReader(radio.WaveOutFile);
        // IEEE float samples take 4 bytes each: 352800 bytes of WAV data give 88200 samples.
        var samples = new float[played.Length / 4];
        int read = played.ToSampleProvider().Read(samples, 0, samples.Length);
        // The tone's peak must exceed 0.1; silence would leave every sample at 0.
        Assert.True(samples.Take(read).Max(Math.Abs) > 0.1f, "what was played is silence");
    }

    [Fact]
    public void StationThatCannotBeReachedShowsTheErrorThenTheMenu()
    {
        using var radio = new Radio();
        radio.WaitFor(Menu);
        // France Inter's address is not among the two served files, so connecting fails.
        radio.Type(F1);
        radio.WaitFor("Une erreur est survenue lors de la connexion à France Inter.");
        radio.Type("x");
        radio.WaitFor(Menu);
    }

    [Fact]
    public void TypedAddressPlaysAsVotreRadioOrShowsTheAddressError()
    {
        using var radio = new Radio();
        radio.WaitFor(Menu);
        radio.Type("\r");
        radio.WaitFor("Entrez l'adresse de connexion");
        // The proxy sends it to the server, which keeps only the last part, jazz.mp3, and finds
        // it.
        radio.Type("http://radio.test/jazz.mp3\r");
        radio.WaitFor("Vous êtes connecté à Votre Radio !");
        radio.Type(" ");
        radio.WaitFor(Menu);
        radio.Type("\r");
        radio.WaitFor("Entrez l'adresse de connexion");
        // none.mp3 is not served, so the server answers 404.
        radio.Type("http://radio.test/none.mp3\r");
        radio.WaitFor("Une erreur est survenue lors de la connexion à Votre Radio.", "l'adresse que vous avez entrée");
    }

    [Fact]
    public void SavingAppendsTheStationToTheList()
    {
        using var radio = new Radio();
        radio.WaitFor(Menu);
        // N starts a new station: a name, an address, then a colour, picked here with F9.
        radio.Type("N");
        radio.WaitFor("Entrez le nom de votre Radio");
        radio.Type("Jazz\r");
        radio.WaitFor("Entrez l'adresse de connexion");
        radio.Type("http://radio.test/jazz.mp3\r");
        radio.WaitFor("Choisissez une couleur");
        radio.Type(F9);
        radio.WaitFor("C'est enregistré !");
        // The fresh Work has no list before, so the saved station is its only line.
        Assert.Equal(new[] { "Jazz, http://radio.test/jazz.mp3, Red" }, File.ReadAllLines(radio.ListFile));
    }

    [Fact]
    public void SavedStationsAreListedAndPlayedByName()
    {
        using var radio = new Radio();
        radio.WaitFor(Menu);
        radio.Type("G");
        // A fresh Work has no list, so G first shows the empty message.
        radio.WaitFor("Vous n'avez aucune radio enregistrée");
        radio.Type("x");
        radio.WaitFor(Menu);

        // Written while the client waits at the menu, so the next G must read the list anew.
        File.WriteAllLines(radio.ListFile, new[] { "Jazz, http://radio.test/jazz.mp3, Red", "Rock, http://radio.test/rock.mp3, Blue" });
        radio.Type("G");
        radio.WaitFor("[Jazz]", "[Rock]", "Choisissez votre Radio");
        // "jAZZ" must still match Jazz, so names are compared ignoring case.
        radio.Type("jAZZ\r");
        radio.WaitFor("Vous êtes connecté à Jazz !");
        radio.Type(" ");
        radio.WaitFor(Menu);
        radio.Type("G");
        radio.WaitFor("Choisissez votre Radio");
        radio.Type("Pop\r");
        radio.WaitFor("Radio inconnue.");
    }

    [Fact]
    public void DeletingRemovesTheNamedStationOnly()
    {
        using var radio = new Radio();
        // Written before the menu shows, so the client finds the list whenever it reads it.
        File.WriteAllLines(radio.ListFile, new[] { "Jazz Club, http://radio.test/club.mp3, Green", "Jazz, http://radio.test/jazz.mp3, Red", "Rock, http://radio.test/rock.mp3, Blue" });
        radio.WaitFor(Menu);
        radio.Type("B");
        radio.WaitFor("Entrez la Radio que vous voulez supprimer");
        // Only the line named exactly Jazz may go; "Jazz Club" starts with the same word and must
        // stay.
        radio.Type("Jazz\r");
        radio.WaitFor("La Radio à été correctement supprimée.");
        Assert.Equal(new[] { "Jazz Club, http://radio.test/club.mp3, Green", "Rock, http://radio.test/rock.mp3, Blue" }, File.ReadAllLines(radio.ListFile));
        radio.Type("x");
        radio.WaitFor(Menu);
        radio.Type("B");
        radio.WaitFor("Entrez la Radio que vous voulez supprimer");
        // An empty name must give the error and leave both remaining lines.
        radio.Type("\r");
        radio.WaitFor("Une erreur est survenue.");
        Assert.Equal(2, File.ReadAllLines(radio.ListFile).Length);
    }
}
