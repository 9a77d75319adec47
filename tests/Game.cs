using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The engine stand-in and the model's working folder are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the start program does and plays typed commands, as a player would.
internal sealed class Game
{
    private readonly StringWriter _output = new StringWriter();
    private readonly Commands _commands;

    /// <summary>
    /// Walks up from the build output to the first folder that holds src/input. At the file system
    /// root GetDirectoryName gives null, and Path.Combine then throws.
    /// </summary>
    public static string Src { get; } = FindSrc(AppContext.BaseDirectory);

    private static string FindSrc(string directory) =>
        Directory.Exists(Path.Combine(directory, "src", "input")) ? Path.Combine(directory, "src") : FindSrc(Path.GetDirectoryName(directory));

    // A new run of the program: on the shipped input, or in a folder whose general config is the given text.
    public Game(string config = null, bool julia = true)
    {
        // Numbers in the printed screen and in Read are then formatted and parsed the same way on
        // every machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Console.SetOut(_output);
        // Every mutable static of the game goes back to its default, so one test's state never
        // reaches the next. Constants and readonly fields are left alone. Open generic types are
        // skipped because their fields cannot be set.
        var statics = typeof(CharismaManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)).Where(f => !f.IsLiteral && !f.IsInitOnly);
        foreach (var field in statics) field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
        var folder = Src;
        if (config != null)
        {
            folder = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(folder, "input"));
            // Relative input paths are made absolute, so the lake and species files still resolve
            // from the temporary folder.
            File.WriteAllText(Path.Combine(folder, "input", "general.config.txt"), config.Replace("./input", Path.Combine(Src, "input")));
        }
        Directory.SetCurrentDirectory(folder);
        // Any existing folder counts as a Julia installation. Null removes the variable, so no
        // installation is found.
        Environment.SetEnvironmentVariable("JULIA_DIR", julia ? Src : null);
        Scenes.Register();
        Engine.Load("MainMenu");
        Engine.Frame();
        _commands = new Commands(_output);
    }

    // The lake scene after a calculation for the lake and species chosen in the options.
    public static Game AtLake(int lakeChoice, int species)
    {
        var game = new Game();
        game.Play("click Start", "click Options", "choose LakeDropdown " + lakeChoice, "slide SpeciesSlider " + species,
            "click Calculate", "wait 0.5", "click Lake", "wait 0.1");
        return game;
    }

    // Plays the commands and returns what they printed.
    public string Play(params string[] lines)
    {
        // Play returns only what this call printed, not what earlier calls left in the writer.
        var start = _output.GetStringBuilder().Length;
        foreach (var line in lines) _commands.Run(line);
        return _output.ToString()[start..];
    }

    public string Show() => Play("show");

    // The number of the first match's group in what the screen shows.
    public float Read(string pattern, int group = 1) =>
        float.Parse(Regex.Match(Show(), pattern).Groups[group].Value, CultureInfo.InvariantCulture);
}
