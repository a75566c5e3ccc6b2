// The host's part of the game, in place of the engine's player: it registers the scene builders,
// starts the scene named on the command line (default "title"), and reads one command a line from
// standard input, running frames of 1/30 s of simulated time. See README.md for the commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        // Writes UTF-8 without a byte-order mark, so the output starts directly with text.
        Console.OutputEncoding = new UTF8Encoding(false);
        // Set before any scene is built, so code that reads the screen size sees a 540 by 960
        // portrait screen.
        Screen.width = 540;
        Screen.height = 960;
        Scenes.Register();
        // If the scene does not load, the program exits with code 1 before reading any command.
        if (!Host.LoadScene(args.Length > 0 ? args[0] : "title"))
            return 1;
        string line;
        // Stops at end of input or when Run returns false on quit. Host.Quit runs in both cases.
        while ((line = Console.ReadLine()) != null && Run(line))
        {
        }
        Host.Quit();
        return 0;
    }

    /// <summary>
    /// Splits on whitespace outside double quotes and drops the quote marks. A quote always starts
    /// a word, so "" gives an empty word, and an unclosed quote keeps the rest of the line, spaces
    /// included, as one word. Example: set name "a b" gives set, name and a b.
    /// </summary>
    static List<string> Split(string line)
    {
        List<string> words = new List<string>();
        StringBuilder word = null;
        bool quoted = false;
        foreach (char c in line)
        {
            if (c == '"')
            {
                quoted = !quoted;
                word = word ?? new StringBuilder();
            }
            else if (char.IsWhiteSpace(c) && !quoted)
            {
                if (word != null)
                    words.Add(word.ToString());
                word = null;
            }
            else
                (word = word ?? new StringBuilder()).Append(c);
        }
        if (word != null)
            words.Add(word.ToString());
        return words;
    }

    /// <summary>
    /// Uses the invariant culture, so 1.5 parses the same whatever the machine's locale is. Text
    /// that is not a number throws FormatException, which Run catches.
    /// </summary>
    static float Number(string s) { return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture); }

    /// <summary>Runs one command; false on quit.</summary>
    static bool Run(string line)
    {
        List<string> w = Split(line);
        if (w.Count == 0)
            return true;
        string result = null;
        try
        {
            // The key is the command word plus its argument count: "tap 10 20" gives "tap/2". A
            // known word with the wrong number of arguments matches no case and is reported as an
            // unknown command.
            switch (w[0] + "/" + (w.Count - 1))
            {
                case "wait/1": Host.Run(Number(w[1])); break;
                case "tap/2": Host.Tap(Number(w[1]), Number(w[2])); break;
                case "drag/5": Host.Drag(Number(w[1]), Number(w[2]), Number(w[3]), Number(w[4]), Number(w[5])); break;
                case "click/1": result = Host.Click(w[1]); break;
                case "set/2": result = Host.Set(w[1], w[2]); break;
                case "pause/0": Host.Pause(true); break;
                case "resume/0": Host.Pause(false); break;
                case "show/0":
                    Console.WriteLine("--- screen ---");
                    foreach (string s in Host.Show())
                        Console.WriteLine(s);
                    Console.WriteLine("---");
                    break;
                case "quit/0": return false;
                default: result = "error: unknown command: " + line; break;
            }
        }
        catch (FormatException)
        {
            result = "error: not a number in: " + line;
        }
        if (result != null)
            Console.WriteLine(result);
        return true;
    }
}
