// The start: loads the main menu as Unity would, then runs the typed commands, one a line, until quit or the end of input.
using System;
using UnityEngine;

Scenes.Register();
Engine.Load("MainMenu");
Engine.Frame();
var commands = new Commands(Console.Out);
string line;
while (!Engine.Quitting && (line = Console.ReadLine()) != null)
{
    Console.WriteLine("> " + line);
    if (!commands.Run(line)) break;
}
