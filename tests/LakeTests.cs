/*
 * Drives the lake scene through Game, which plays typed commands as a player would. Most tests
 * start at the lake after a calculation for Clearwater and species 1, then play waits, keys and
 * mouse axes and search the show output or read objects found in the scene. The patterns below
 * pull counts, heights, camera position and angles out of that output, and Game.Read turns one
 * group into a number. One test steps frames itself with Engine.Frame and checks the plants it
 * finds against CharismaManager's depth series day by day.
 */
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using Xunit;

// Jobs 8 to 11: the year in the lake scene, pause, camera and water effect.
public class LakeTests
{
    /// <summary>
    /// Group 1 is how many plants of that kind the screen lists, and group 2 is their mean height.
    /// </summary>
    private const string Plants = @"Plant{0} (\d+) \(mean height ([\d.]+)\)";
    /// <summary>
    /// Groups 1 to 3 are the camera position, group 4 the pitch and group 5 the yaw, which is how
    /// the tests index Read.
    /// </summary>
    private const string Camera = @"camera: position \(([-\d.]+), ([-\d.]+), ([-\d.]+)\), pitch ([-\d.]+), yaw ([-\d.]+)";

    private static string Text(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void TheYearPlaysFromTheModelsSeries()
    {
        var game = Game.AtLake(0, 1);
        var screen = game.Show();
        Assert.Contains("Message(Clone): You will see a generic rendering", screen);
        // Clearwater's turbidity of 0.3 is the lake's light attenuation.
        Assert.Contains("LakeName: Clearwater\nSpecies: Species: 1\nTurbidity: Turbidity: 0.3 m<sup>-1</sup>\nIrradiance: Irradiance: 80 µE", screen);
        Assert.Contains("Day: Day: 1\nTemperature: Temp: 2°C\nPlantCount: Plant Count: 0", screen);
        Assert.Contains("turbidity: depth colour multiplier 26.50, fog density exponent 0.88", screen);
        // At this depth the species has plants, and at the deepest one it has none.
        Assert.True(game.Read(string.Format(Plants, 3)) > 0);
        Assert.Equal(0, game.Read(string.Format(Plants, 4)));
        // The first colour channel of the water on day 1 is kept, to show that the colour changes
        // as the year goes on.
        var winter = game.Read(@"water: main RGBA\(([\d.]+)");

        game.Play("wait 60");
        Assert.True(game.Read(@"Day: Day: (\d+)") > 100);
        Assert.NotEqual(winter, game.Read(@"water: main RGBA\(([\d.]+)"));
        Assert.True(game.Read(string.Format(Plants, 2), 2) > 0.5f);
        Assert.True(game.Read(@"biomass scales: ([\d.]+)") > 0);
        Assert.True(game.Read(@"Plant Count: (\d+)") > 0);

        screen = game.Play("wait 90", "show");
        // By day 365 the growth season has closed, so the count is zero. The stub's Depth gives
        // zero on every day outside growthStart to growthEnd.
        Assert.Contains("Day: Day: 365\n", screen);
        Assert.Contains("Plant Count: 0\n", screen);
        Assert.Contains("plants: Plant1 0 ", screen);
    }

    [Fact]
    public void PlantsDieOnlyWhenTheCountFallsAndGrowOnlyUpToTheirDepth()
    {
        Game.AtLake(0, 1);
        // The test reads the series as four 365-day blocks in Mgm's column order. Index 365 + day
        // is that day's plant count, and the block from 1095 on holds heights.
        var series = CharismaManager.DepthOne;
        var simulation = GameObject.Find("SimulationManager").GetComponent<SimulationManager>();
        var collection = GameObject.Find("Plants").transform;
        Plant[] Alive() => Enumerable.Range(0, collection.childCount).Select(collection.GetChild)
            .Where(t => t.gameObject.activeSelf && t.gameObject.name == "Plant1(Clone)").Select(t => t.GetComponent<Plant>()).ToArray();
        var alive = Alive().Length;
        var tallest = 0f;
        while (simulation.Day < 364)
        {
            Engine.Frame();
            var day = simulation.Day;
            var now = Alive();
            // A plant may only vanish on a day when the model's count is lower than the day
            // before.
            if (now.Length < alive) Assert.True(series[365 + day] < series[365 + day - 1], "plants died on day " + day);
            alive = now.Length;
            // This is the tallest height the model has reached up to today. Every visible plant
            // must lie between 0 and it, with 1e-6 of slack.
            var modelTallest = series.Skip(1095).Take(day + 1).Max();
            foreach (var plant in now) Assert.InRange(plant.Heigth, 0, modelTallest + 1e-6);
            tallest = now.Select(p => p.Heigth).Append(tallest).Max();
        }
        Assert.Equal(0, alive);
        // Over the year some plant must reach the model's peak height, to 3 decimals.
        Assert.Equal(series.Skip(1095).Max(), tallest, 3);
    }

    [Fact]
    public void EscapeCyclesPauseMenuPausedAndRunning()
    {
        var game = Game.AtLake(0, 1);
        // With the pause menu open the mouse does not turn the camera, so pitch stays 0.
        var screen = game.Play("wait 1", "key Escape", "axis Mouse Y 5 0.5", "show");
        Assert.Contains("[Resume]", screen);
        Assert.Contains("cursor: None", screen);
        Assert.Equal(0, game.Read(Camera, 4));
        var day = Text("Day");
        // A second Escape closes the menu but leaves the game paused and the cursor locked, so the
        // day does not move. A third Escape resumes it.
        screen = game.Play("wait 2", "key Escape", "wait 2", "show");
        Assert.DoesNotContain("[Resume]", screen);
        Assert.Contains("pause sign: shown, cursor: Locked", screen);
        Assert.Equal(day, Text("Day"));
        Assert.Contains("pause sign: hidden", game.Play("key Escape", "wait 2", "show"));
        Assert.NotEqual(day, Text("Day"));
    }

    [Fact]
    public void PauseMenuResumesShowsControlsSetsTheDayLengthAndReturnsToTheMainMenu()
    {
        var game = Game.AtLake(0, 1);
        Assert.Contains("DayLengthText: 0.25", game.Play("key Escape", "wait 0.1", "show"));
        Assert.Contains("ControlsOverview:", game.Play("click Controls", "show"));
        // The shown day length is the slider value times 0.25: 2 gives 0.50 and 40 gives 10.
        Assert.Contains("DayLengthText: 0.50", game.Play("slide DayLength 2", "show"));
        Assert.Contains("DayLengthText: 10,00", game.Play("slide DayLength 40", "show"));
        var screen = game.Play("click Resume", "show");
        Assert.DoesNotContain("ControlsOverview:", screen);
        // Resume closes the menu but keeps the pause.
        Assert.Contains("pause sign: shown", screen);
        var day = Text("Day");
        game.Play("key Escape", "wait 9");
        // At 10 seconds a day, 9 seconds move the day on by at most one, depending on where in the
        // day it stood.
        Assert.Contains(Text("Day"), new[] { day, "Day: " + (int.Parse(day[5..]) + 1) });
        Assert.Contains("[Start]", game.Play("key Escape", "click MainMenu", "show"));
        // The results stay usable after going back to the main menu: Lake opens the scene without
        // a new Calculate.
        Assert.Matches(@"Day: Day: \d", game.Play("click Start", "click Lake", "wait 0.5", "show"));
    }

    [Fact]
    public void CameraLooksWithPitchClampedAndMovesWithAxesAndKeys()
    {
        var game = Game.AtLake(0, 1);
        game.Play("axis Mouse Y -1 0.1", "axis Mouse X 1 0.1");
        // The expected values mean that a full axis held for 0.1 s turns the camera 15 degrees. A
        // negative Mouse Y raises the pitch.
        Assert.Equal(15, game.Read(Camera, 4), 1);
        Assert.Equal(15, game.Read(Camera, 5), 1);
        game.Play("axis Mouse Y -100 1");
        // Far more input than needed stops the pitch at 90.
        Assert.Equal(90, game.Read(Camera, 4), 1);
        // 3 for 0.1 s brings the pitch from 90 down by 45 to 45, and X -1 for 0.1 s brings the yaw
        // back to 0.
        game.Play("axis Mouse Y 3 0.1", "axis Mouse X -1 0.1", "key Space 0.5");
        Assert.Equal(8.8f, game.Read(Camera, 2), 1);
        game.Play("key LeftShift 0.5", "key V", "key Space 0.2", "key V", "axis Vertical 1 0.5");
        Assert.Equal(8.8f, game.Read(Camera, 2), 1);
        // Moving forward for 0.5 s covers 6 units along z without changing height, even with the
        // camera pitched 45 degrees.
        Assert.Equal(6, game.Read(Camera, 3), 1);
        game.Play("key C", "axis Vertical -1 0.5");
        // After C, moving back along a view pitched 45 degrees splits the same 6 units into 6·√0.5
        // up and 6·√0.5 back.
        Assert.Equal(8.8f + 6 * Mathf.Sqrt(0.5f), game.Read(Camera, 2), 1);
        Assert.Equal(6 - 6 * Mathf.Sqrt(0.5f), game.Read(Camera, 3), 1);
    }

    [Fact]
    public void WaterEffectTogglesWithBAndTheWaterVolumeAndTakesTheDaysColourWhileOn()
    {
        var game = Game.AtLake(0, 1);
        string Effect() => Regex.Match(game.Show(), @"water effect: (.*)").Groups[1].Value;
        game.Play("wait 20");
        Assert.Equal("off, RGBA(1.000, 1.000, 1.000, 1.000)", Effect());
        game.Play("key B", "wait 1");
        var spring = Effect();
        Assert.StartsWith("on, ", spring);
        Assert.NotEqual("on, RGBA(1.000, 1.000, 1.000, 1.000)", spring);
        game.Play("wait 5", "key B");
        var off = Effect();
        // The slices drop "on, " and "off, " so that only the two colours are compared.
        Assert.NotEqual(spring[4..], off[5..]);
        game.Play("wait 5");
        // While off, the effect keeps its colour as the days pass.
        Assert.Equal(off, Effect());
        // Play's output comes first in the string, so this passes only if the key command prints
        // nothing. Moving down with LeftShift turns the effect on, and rising with Space turns it
        // off.
        Assert.StartsWith("on", game.Play("key LeftShift 0.2") + Effect());
        Assert.StartsWith("off", game.Play("key Space 0.2") + Effect());
    }
}
