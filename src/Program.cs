/*
 * Runs a console radio player. In Main, a menu loop reads one key and then either plays a built-in
 * stream or a typed address through radioModule, or manages a list of personal stations. The
 * personal stations live in a text file, one "name, address, color" line each. radioModule opens
 * the stream with NAudio's MediaFoundationReader and plays it through WaveOutEvent, using a
 * WaveChannel32 for volume, then blocks on keys until Space returns to the menu. The save, select
 * and delete routines share the checkerPathExisting and AreRadiosSaved helpers and split each file
 * line on commas, while the static fields statePerso and colorKeyNumber carry state between calls.
 */
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TordaVan
{
    internal class Program
    {
        #region Variables

        /// <summary>
        /// Stream addresses for the five built-in stations, which Main hands to radioModule for
        /// keys F1 to F5.
        /// </summary>
        const string ipFIP = "http://icecast.radiofrance.fr/fip-hifi.aac";
        const string ipFBProvence = "http://direct.francebleu.fr/live/fbprovence-midfi.mp3";
        const string ipFranceInter = "http://icecast.radiofrance.fr/franceinter-hifi.aac";
        const string ipRadioNova = "http://radionova.ice.infomaniak.ch/radionova-256.aac";
        const string ipRadioZinzine = "http://91.121.65.189:8000/zinzine-aix";

        /// <summary>
        /// Folder and file holding personal stations; checkerPathExisting creates both on demand,
        /// and each line is written by personalRadioSavingModule.
        /// </summary>
        const string pathDirectory = @"C:\RadioClient";
        const string pathFile = @"C:\RadioClient\connexion.dp";

        /// <summary>
        /// Set to true only on Main's Enter path. radioModule's catch reads it to pick the error
        /// text that also mentions the typed address, then resets it to false.
        /// </summary>
        public static bool statePerso;
        /// <summary>
        /// Reset to 0 before the color list is printed and incremented by each DisplayColor call,
        /// so the thirteen colors are labelled 0 to 12 in print order.
        /// </summary>
        public static int colorKeyNumber;

        #endregion
        private static void Main()
        {

            // Each pass redraws the menu and handles one key. Every handled key runs a routine
            // that returns here, so the loop only ends through Environment.Exit.
            while (true)
            {
                Console.CursorVisible = false;
                Console.Title = "Disconnected - Radio";

                Console.WriteLine("Vous êtes sur votre application Radio ! \n\nChoisissez votre Radio : \n");
                Console.ForegroundColor = ConsoleColor.Red;
                Console.Write("■ France Inter");
                Console.ForegroundColor = ConsoleColor.Gray;
                Console.Write("            [F1]" + "\n");
                Console.ForegroundColor = ConsoleColor.Magenta;
                Console.Write("■ FIP");
                Console.ForegroundColor = ConsoleColor.Gray;
                Console.Write("                     [F2]" + "\n");
                Console.ForegroundColor = ConsoleColor.Blue;
                Console.Write("■ France Bleu Provence");
                Console.ForegroundColor = ConsoleColor.Gray;
                Console.Write("    [F3]" + "\n");
                Console.ForegroundColor = ConsoleColor.Green;
                Console.Write("■ Radio Nova");
                Console.ForegroundColor = ConsoleColor.Gray;
                Console.Write("              [F4]" + "\n");
                Console.ForegroundColor = ConsoleColor.DarkYellow;
                Console.Write("■ Radio Zinzine");
                Console.ForegroundColor = ConsoleColor.Gray;
                Console.Write("           [F5]" + "\n");
                Console.Write("\n" + "Pour accéder à vos stations enregistrées, appuyez sur [G]" + "\n"
                            + "Pour enregistrer votre station Radio, appuyez sur [N]." + "\n"
                            + "Pour supprimer l'une de vos Radios appuyez sur [B]");
                Console.WriteLine("\n\nPour fermer, pressez [Espace].\n");
                // Passing true keeps the pressed key from being echoed into the menu text.
                var keyPressed = Console.ReadKey(true).Key;

                if (keyPressed == ConsoleKey.F1)
                {
                    radioModule(ipFranceInter,"France Inter",ConsoleColor.Red);
                }
                else if (keyPressed == ConsoleKey.F2)
                {
                    radioModule(ipFIP,"FIP",ConsoleColor.Magenta);
                }
                else if (keyPressed == ConsoleKey.F3)
                {
                    radioModule(ipFBProvence,"France Bleu : Provence",ConsoleColor.Blue);
                }
                else if (keyPressed == ConsoleKey.F4)
                {
                    radioModule(ipRadioNova,"Radio Nova",ConsoleColor.Green);
                }
                else if (keyPressed == ConsoleKey.F5)
                {
                    radioModule(ipRadioZinzine,"Radio Zinzine",ConsoleColor.DarkYellow);
                }
                else if (keyPressed == ConsoleKey.Enter)
                {
                    // The flag must be set before calling radioModule, because only its catch
                    // block reads it.
                    statePerso = true;
                    Console.Clear();
                    Console.WriteLine("Entrez l'adresse de connexion : \n");
                    string adressPersonalized = Console.ReadLine();

                    radioModule(adressPersonalized, "Votre Radio", ConsoleColor.White);
                }
                else if (keyPressed == ConsoleKey.G)
                {
                    selecterPersonalRadio();
                }
                else if (keyPressed == ConsoleKey.N)
                {
                    personalRadioSavingModule();
                }
                else if (keyPressed == ConsoleKey.B)
                {
                    personalRadioDeleteModule();
                }
                else if (keyPressed == ConsoleKey.Spacebar || keyPressed == ConsoleKey.Escape)
                {
                    // Both Space and Escape end the whole process with exit code 0.
                    Environment.Exit(0);
                }
                else
                {
                    // Any unmapped key just clears the screen so the next pass redraws a clean
                    // menu.
                    Console.Clear();
                }
            }
        }

        /// <summary>
        /// Returns normally after the user presses Space while playing. Any exception raised while
        /// opening or playing the stream is caught here, an error message is shown, and the routine
        /// waits for a key before returning to the caller's loop.
        /// </summary>
        private static void radioModule(string ip, string radioName, ConsoleColor color)
        {

            Console.Title = radioName + " - Connection..";

            Console.Clear();
            Console.WriteLine("Connexion en cours...");

            #region normal module

            try
            {
                // Opening the reader connects to the address, so a bad address or no network
                // throws here and jumps to the catch before anything is played.
                using (var reader = new MediaFoundationReader(ip))
                {
                    using (var player = new WaveOutEvent())
                    {
                        // The player is initialised with this wrapper rather than the reader,
                        // which is what lets Volume change while the stream is already playing.
                        WaveChannel32 waveChannel = new WaveChannel32(reader);
                        player.Init(waveChannel);
                        player.Play();
                        // Playback starts at half volume; the title shows the percentage as
                        // (int)(Volume * 100), so 0.5 reads as 50.
                        waveChannel.Volume = 0.5f;

                        Console.Clear();
                        Console.ForegroundColor = color;
                        Console.WriteLine("Vous êtes connecté à " + radioName + " !");
                        Console.Title = "Connected - " + radioName;
                        Console.ForegroundColor = ConsoleColor.Gray;
                        Console.WriteLine("\nFlèche Haut & Bas pour le volume.\n\nAppuyez sur espace pour retourner au menu.");

                        // Only Space leaves this loop; keys other than the arrows are read and
                        // ignored.
                        while (true)
                        {
                            var keyPressed = Console.ReadKey(true).Key;

                            if (keyPressed == ConsoleKey.Spacebar)
                            {
                                // Stopping the player before clearing gives immediate silence;
                                // leaving the using blocks afterwards also releases the reader and
                                // its connection.
                                player.Dispose();
                                Console.Clear();
                                break;
                            }
                            else if (keyPressed == ConsoleKey.UpArrow)
                            {
                                // Volume rises in 0.01 steps and only while it is still below 1.
                                if (waveChannel.Volume < 1f)
                                {
                                    waveChannel.Volume += 0.01f;
                                }
                                int volume = (int)(waveChannel.Volume * 100);
                                Console.Title = "Volume = " + volume + "%";
                            }
                            else if (keyPressed == ConsoleKey.DownArrow)
                            {
                                // Volume falls in 0.01 steps and only while it is above 0.01, so
                                // repeated presses stop near the bottom instead of going negative.
                                if (waveChannel.Volume > 0.01f)
                                {
                                    waveChannel.Volume -= 0.01f;
                                }
                                int volume = (int)(waveChannel.Volume * 100);
                                Console.Title = "Volume = " + volume + "%";
                            }
                        }
                    }
                }
            }
            catch
            {
                // A typed-address failure gets the longer message, and clearing the flag means
                // later failures of built-in or saved stations get the general one.
                if (statePerso == true)
                {
                    Console.Clear();
                    Console.WriteLine("Une erreur est survenue lors de la connexion à " + radioName + ". \nVérifiez votre connexion et l'adresse que vous avez entrée." +
                    " \n\nSi le problème persiste, bon courrage.\n\nAppuyez sur une touche pour continuer.");

                    Console.ReadKey();
                    Console.Clear();
                    statePerso = false;
                }
                else
                {
                    Console.Clear();
                    Console.WriteLine("Une erreur est survenue lors de la connexion à " + radioName + ". \nVérifiez votre connexion et si le problème persiste, bon courrage." +
                        "\n\nAppuyez sur une touche pour continuer.");
                    Console.ReadKey();
                    Console.Clear();
                }
            }
            #endregion
        }

        /// <summary>
        /// Lists the saved stations, reads a name, and plays the first file line whose name and
        /// color both parse; if nothing matches, "Radio inconnue" is shown and control returns to
        /// the menu loop.
        /// </summary>
        private static void selecterPersonalRadio()
        {
            // With no saved lines the message is shown and Main is called again to show the menu.
            if (!AreRadiosSaved())
            {
                Console.Clear();
                Console.WriteLine($"Vous n'avez aucune radio enregistrée, créez en une dans le menu principal en appuyant sur [N].\n\nAppuyez sur une touche pour continuer..");

                Console.ReadKey();
                Console.Clear();

                Main(); // return to the menu;
            }

            Console.Clear();
            Console.WriteLine("Vos Radios :\n");
        
            displayPersonalRadioList(); // display the personal radios list

            Console.WriteLine("\nChoisissez votre Radio : ");

            // The trimmed input is compared case-insensitively with the trimmed first field, so
            // typing " nova " matches a line "Nova, ..., Green".
            string radioToSelecte = Console.ReadLine().Trim();
            string[] lines = File.ReadAllLines(pathFile);
            bool found = false;

            foreach (string line in lines)
            {
                string[] parts = line.Split(',');

                // Lines that split into fewer than three comma-separated fields, such as blank
                // lines, are skipped.
                if (parts.Length < 3)
                    continue;

                string personalRadioName = parts[0].Trim();
                string personalIPAdress = parts[1].Trim();
                string personalColor = parts[2].Trim();

                if (personalRadioName.Equals(radioToSelecte, StringComparison.OrdinalIgnoreCase))
                {
                    // The third field must be a ConsoleColor name. A matching name with an
                    // unparseable color is passed over and the scan continues, so a later line
                    // with the same name can still be played.
                    if (Enum.TryParse(personalColor, out ConsoleColor parsedColor))
                    {
                        found = true;
                        Console.WriteLine("Connexion à " + personalRadioName + "...");
                        Console.ResetColor();
                        radioModule(personalIPAdress, personalRadioName, parsedColor);
                        break;
                    }

                }
            }

            if (!found)
            {
                Console.WriteLine("Radio inconnue.\nAppuyez sur une touche pour continuer..");
                Console.ReadKey();
                Console.Clear();
            }
        }

        /// <summary>
        /// Asks for a name, an address and a color key, then appends one line to the station file.
        /// Nothing typed is validated, so empty answers are stored as empty fields.
        /// </summary>
        private static void personalRadioSavingModule()
        {
            // Makes sure the folder and file exist before anything is appended.
            checkerPathExisting();

            Console.Clear();
            Console.Write("Entrez le nom de votre Radio : " + "\n\n");

            string name = Console.ReadLine();

            Console.Clear();
            Console.Write("Entrez l'adresse de connexion : " + "\n\n");

            string adress = Console.ReadLine();

            Console.Clear();
            Console.Write("Choisissez une couleur : \n");

            //display all console color before choice

            colorKeyNumber = 0;
            // These thirteen calls print in the same order as the key mapping below, with Black
            // first.
            DisplayColor("Black", ConsoleColor.Black);
            DisplayColor("White", ConsoleColor.White);
            DisplayColor("Dark Gray", ConsoleColor.DarkGray);
            DisplayColor("Dark Blue", ConsoleColor.DarkBlue);
            DisplayColor("Blue", ConsoleColor.Blue);
            DisplayColor("Cyan", ConsoleColor.Cyan);
            DisplayColor("Green", ConsoleColor.Green);
            DisplayColor("Orange", ConsoleColor.DarkYellow);
            DisplayColor("Yellow", ConsoleColor.Yellow);
            DisplayColor("Red", ConsoleColor.Red);
            DisplayColor("Dark Red", ConsoleColor.DarkRed);
            DisplayColor("Dark Magenta", ConsoleColor.DarkMagenta);
            DisplayColor("Magenta", ConsoleColor.Magenta);

            Console.ResetColor();

            // Insert selects Black and F1 to F12 select the remaining colors in the printed order.
            // Any other key leaves the default Gray, and the station is still saved.
            var keyPressed = Console.ReadKey(true).Key;
            ConsoleColor chosenColor = ConsoleColor.Gray;

            #region select color

            if (keyPressed == ConsoleKey.Insert)
            {
                chosenColor = ConsoleColor.Black;
            }
            else if (keyPressed == ConsoleKey.F1)
            {
                chosenColor = ConsoleColor.White;
            }
            else if (keyPressed == ConsoleKey.F2)
            {
                chosenColor = ConsoleColor.DarkGray;
            }
            else if (keyPressed == ConsoleKey.F3)
            {
                chosenColor = ConsoleColor.DarkBlue;
            }
            else if (keyPressed == ConsoleKey.F4)
            {
                chosenColor = ConsoleColor.Blue;
            }
            else if (keyPressed == ConsoleKey.F5)
            {
                chosenColor = ConsoleColor.Cyan;
            }
            else if (keyPressed == ConsoleKey.F6)
            {
                chosenColor = ConsoleColor.Green;
            }
            else if (keyPressed == ConsoleKey.F7)
            {
                chosenColor = ConsoleColor.DarkYellow;
            }
            else if (keyPressed == ConsoleKey.F8)
            {
                chosenColor = ConsoleColor.Yellow;
            }
            else if (keyPressed == ConsoleKey.F9)
            {
                chosenColor = ConsoleColor.Red;
            }
            else if (keyPressed == ConsoleKey.F10)
            {
                chosenColor = ConsoleColor.DarkRed;
            }
            else if (keyPressed == ConsoleKey.F11)
            {
                chosenColor = ConsoleColor.DarkMagenta;
            }
            else if (keyPressed == ConsoleKey.F12)
            {
                chosenColor = ConsoleColor.Magenta;
            }
            else
            {
                Console.Clear();
            }
            #endregion

            Console.Clear();

            // The color is written by its enum name, for example "Nova, address, Green". Readers
            // split on commas and trim each field, which removes the spaces added here.
            string personalRadio = string.Format("{0}, {1}, {2}", name, adress, chosenColor);
            // Appending never checks for an existing name, so duplicates can be stored, and select
            // and delete then act on the first match.
            File.AppendAllText(pathFile, personalRadio + Environment.NewLine);

            Console.WriteLine("C'est enregistré !" + "\n\nAppuyez sur une touche pour continuer..");

            Console.ReadKey();
            Console.Clear();
        }

        /// <summary>
        /// Lists the stations, reads a name, removes the first line whose first field matches it
        /// case-insensitively, and rewrites the file.
        /// </summary>
        private static void personalRadioDeleteModule()
        {
            checkerPathExisting();

            if (!AreRadiosSaved())
            {
                Console.Clear();
                Console.WriteLine($"Vous n'avez aucune radio enregistrée, créez en une dans le menu principal en appuyant sur [N].\n\nAppuyez sur une touche pour continuer..");

                Console.ReadKey();
                Console.Clear();

                Main(); // return to the menu;
            }

            Console.Clear();
            // The lines are read before the list is shown and the name is asked for, and this copy
            // is what gets edited and written back.
            List<string> lines = File.ReadAllLines(pathFile).ToList();
            Console.WriteLine("Liste des Radios actuelles : \n");

            displayPersonalRadioList();

            Console.WriteLine("\nEntrez la Radio que vous voulez supprimer : \n");

            string radioName = Console.ReadLine().Trim();
            bool deleting = false;

            // Only the first match is removed. With two "Nova" lines, one stays in the file.
            for (int i = 0; i < lines.Count; i++)
            {
                if (lines[i].Split(',')[0].Trim().Equals(radioName, StringComparison.OrdinalIgnoreCase))
                {

                    lines.RemoveAt(i);
                    deleting = true;
                    break;
                }
            }

            if (deleting)
            {
                // The file is rewritten in full only when a line was actually removed.
                File.WriteAllLines(pathFile, lines);
                Console.Clear();
                Console.WriteLine("La Radio à été correctement supprimée.\nAppuyez sur un bouton pour continuer..");
                Console.ReadKey();
                Console.Clear();
            }
            else
            {
                // When no name matches, the file is left untouched and a key press returns to the
                // menu.
                Console.WriteLine("Une erreur est survenue.");
                Console.ReadKey();
            }

        }

        #region Method Toolbox
        
        /// <summary>
        /// Prints a colored square, the given name and the current colorKeyNumber, then increments
        /// the counter so the next call gets the next number.
        /// </summary>
        private static void DisplayColor(string colorName, ConsoleColor color)
        {
            Console.ForegroundColor = color;
            Console.Write("■ - " + colorName + " [F" + colorKeyNumber + "]\n");
            colorKeyNumber++;
        }

        /// <summary>
        /// Prints each saved name in its stored color; lines whose color field does not parse as a
        /// ConsoleColor are not printed.
        /// </summary>
        private static void displayPersonalRadioList() // DIPLAY PERSONAL RADIOS 
        {
            checkerPathExisting();

            if (!AreRadiosSaved())
            {
                Console.Clear();
                Console.WriteLine($"Vous n'avez aucune radio enregistrée, créez en une dans le menu principal en appuyant sur [N].\n\nAppuyez sur une touche pour continuer..");

                Console.ReadKey();
                Console.Clear();

                Main(); // return to the menu;
            }

            // The file is read again here, independently of any copy the caller already holds.
            List<string> lines = File.ReadAllLines(pathFile).ToList();

            foreach (string line in lines)
            {
                string[] parts = line.Split(',');

                // print the entire list
                if (parts.Length > 1)
                {
                    string personalRadioName = parts[0].Trim();
                    string personalColor = parts[2].Trim();

                    // The name is printed in its own color, and ResetColor afterwards keeps later
                    // text in the default color.
                    if (Enum.TryParse(personalColor, out ConsoleColor parsedColor))
                    {
                        Console.ForegroundColor = parsedColor;
                        Console.WriteLine(" [" + personalRadioName + "]");
                        Console.ResetColor();
                    }
                }
            }
        }
        /// <summary>
        /// Creates the folder first, since creating the file needs it. File.Create returns an open
        /// stream, and closing it releases the handle so later reads and appends can open the file.
        /// </summary>
        private static void checkerPathExisting()
        {
            if (!Directory.Exists(pathDirectory))
            {
                Directory.CreateDirectory(pathDirectory);
            }
            if (!File.Exists(pathFile))
            {
                File.Create(pathFile).Close();
            }
        }
        /// <summary>
        /// True only when the file exists and has at least one line; a file holding just blank
        /// lines still counts as having stations.
        /// </summary>
        private static bool AreRadiosSaved()
        {
            if (File.Exists(pathFile) && File.ReadAllLines(pathFile).Length > 0)
                return true;

            return false;
        }
        #endregion
    }
}
