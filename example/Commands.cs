// The start program's commands: what a player does with mouse, keyboard and menus, and what the screen shows.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Commands
{
    private readonly TextWriter _out;

    public Commands(TextWriter output) => _out = output;

    // Runs one command line; false once the program is to stop.
    public bool Run(string line)
    {
        // Runs of spaces give no empty words, so a blank line does nothing and "type Name a  b"
        // joins to "a b"; a command missing its argument makes words[1] or words[2] throw out of
        // Run.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        switch (words[0])
        {
            case "show":
                Show();
                break;
            case "click":
                Use<Button>(words[1], b => b.onClick.Invoke());
                break;
            case "choose":
                // The number is a 0-based index into the options, the one Show marks with *.
                Use<TMP_Dropdown>(words[1], d => d.value = int.Parse(words[2], CultureInfo.InvariantCulture));
                break;
            case "slide":
                Use<Slider>(words[1], s => s.value = Number(words[2]));
                break;
            case "type":
                Use<TMP_InputField>(words[1], f => f.text = string.Join(' ', words.Skip(2)));
                break;
            case "key":
                // Enum.Parse matches the name case-sensitively and throws on an unknown one; "key
                // Space 0.5" holds the key for round(0.5 / 0.02) = 25 frames and no time gives one
                // frame, with GetKeyDown true only in the first.
                var key = Enum.Parse<KeyCode>(words[1]);
                Input.SetKey(key, true);
                Engine.Run(words.Length > 2 ? Number(words[2]) : 0);
                Input.SetKey(key, false);
                break;
            case "axis":
                // Axis names can hold spaces, so the name runs up to the first word from index 2
                // on that parses as a number: "axis Mouse X 5 1" gives at = 3, axis "Mouse X",
                // value 5, held for 50 frames.
                var at = Array.FindIndex(words, 2, w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out _));
                var axis = string.Join(' ', words[1..at]);
                Input.SetAxis(axis, Number(words[at]));
                Engine.Run(words.Length > at + 1 ? Number(words[at + 1]) : 0);
                // The axis goes back to 0, not to any value it had before.
                Input.SetAxis(axis, 0);
                break;
            case "wait":
                Engine.Run(Number(words[1]));
                break;
            case "quit":
                return false;
            default:
                _out.WriteLine("unknown command: " + words[0]);
                break;
        }
        // Any command that leads to Application.Quit sets Engine.Quitting, so Run reports false
        // then too.
        return !Engine.Quitting;
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses the same under any locale.
    /// </summary>
    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    // Uses an active control by name, if it can be used now, and runs a frame.
    private void Use<T>(string name, Action<T> use) where T : Selectable
    {
        var found = GameObject.Find(name);
        var control = found ? found.GetComponent<T>() : null;
        if (!control) _out.WriteLine("no " + typeof(T).Name + " " + name + " on the screen");
        else if (!control.interactable) _out.WriteLine(name + " can't be used now");
        else
        {
            use(control);
            // One frame lets Update and waiting coroutines see the change before the next command
            // or Show.
            Engine.Frame();
        }
    }

    // Each active object's text and controls, then what the scene draws.
    private void Show()
    {
        foreach (var o in Engine.Objects.Where(o => o.activeInHierarchy))
        {
            var locked = o.GetComponent<Selectable>() is Selectable s && !s.interactable ? " (locked)" : "";
            if (o.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI text) _out.WriteLine(o.name + ": " + text.text);
            if (o.GetComponent<Button>()) _out.WriteLine("[" + o.name + "]" + locked);
            if (o.GetComponent<TMP_Dropdown>() is TMP_Dropdown dropdown)
                _out.WriteLine(o.name + ": " + string.Join(" | ", dropdown.options.Select((option, i) => (i == dropdown.value ? "*" : "") + option.text)) + locked);
            if (o.GetComponent<Slider>() is Slider slider) _out.WriteLine($"{o.name}: {slider.value} ({slider.minValue} to {slider.maxValue}){locked}");
            if (o.GetComponent<TMP_InputField>() is TMP_InputField field) _out.WriteLine(o.name + ": \"" + field.text + "\"" + locked);
        }
        // Drawn is null in the main menu, so only the lake scene adds lines.
        Scenes.Drawn?.Invoke(_out);
    }
}
