/*
 * Runs one Scene from standard input until the stream ends. The first word of each line picks a
 * Scene or gun call, and the second word is read as seconds for hold and wait. Each recognised
 * command is followed by Scene.Status.
 */
using System;
using System.Globalization;

// Reads one command a line and prints the gun's state after each.
var scene = new Scene();
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    string command = words.Length > 0 ? words[0] : "";
    float seconds = 0f;
    // The invariant culture reads "0.5" as half a second on any locale. A missing or unparsable
    // second word leaves timed false.
    bool timed = words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds);
    switch (command)
    {
        case "fire":
            scene.Fire();
            break;
        case "hold" when timed:
            scene.Hold(seconds);
            break;
        case "aim":
            scene.Aim();
            break;
        case "mode":
            scene.gun.ChangeFireMode();
            break;
        case "reload":
            scene.gun.ReloadGun();
            break;
        case "attach":
            scene.Attach();
            break;
        case "wait" when timed:
            scene.Wait(seconds);
            break;
        // Unknown words, blank lines and hold or wait without a valid number all land here. The
        // continue skips the status line.
        default:
            Console.WriteLine("commands: fire, hold SECONDS, aim, mode, reload, attach, wait SECONDS");
            continue;
    }

    Console.WriteLine(scene.Status());
}
