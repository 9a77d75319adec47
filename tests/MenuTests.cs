/*
 * Checks the start menu, the Julia installation sub menu, the main menu, its options and the
 * calculation. It plays clicks, slider and dropdown choices and waits through Game, then searches
 * the show output. Game's config argument writes a general config into a new folder, and the lake
 * and species lines below build inputs with a missing, tab-separated or padded lakes line. julia:
 * false clears JULIA_DIR, so the installation check fails from the start. Locked buttons show as
 * "(locked)", and messages as Message, Warning or Error clones.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Jobs 1 to 7: the start menu, the Julia installation, the main menu, options, calculation, documentation and messages.
public class MenuTests
{
    /// <summary>
    /// Game rewrites the "./input" prefix to the shipped input folder, so these two paths reach the
    /// real lake and species files.
    /// </summary>
    private const string Lakes = "lakes ./input/lakes/clearwater.config.txt ./input/lakes/greenmere.config.txt";
    private const string Species = "species ./input/species/pondweed.config.txt ./input/species/stonewort.config.txt";

    [Fact]
    public void StartMenuShowsMainMenuOpensAndClosesInstallationAndExits()
    {
        var game = new Game();
        Assert.Contains("[Close]\n", game.Play("click Installation", "show"));
        Assert.DoesNotContain("InstallationHeadline", game.Play("click Close", "show"));
        var screen = game.Play("click Start", "show");
        Assert.Contains("[Calculate]", screen);
        Assert.DoesNotContain("[Start]", screen);
        // Exit on the start menu sets Engine.Quitting, which also ends the loop in Program.cs.
        game.Play("click Back", "click Exit");
        Assert.True(Engine.Quitting);
    }

    [Fact]
    public void WithoutJuliaTheInstallationSubMenuAsksForAPathThenARestart()
    {
        var game = new Game(julia: false);
        var screen = game.Show();
        Assert.Contains("PathMessage:", screen);
        Assert.Contains("Error(Clone): No Julia installation found", screen);
        Assert.Contains("[Close] (locked)", screen);
        // Check runs FindInstallation again, which reports the same error a second time.
        Assert.Equal(2, Regex.Matches(game.Play("click Check", "show"), @"Error\(Clone\): No Julia installation found").Count);
        Assert.Contains("Error(Clone): Julia directory not found: /no/such/folder", game.Play("type JuliaDirectory /no/such/folder", "click Directory", "show"));
        Assert.Contains("[url] https://julialang.org/downloads/", game.Play("click Download"));
        // Game.Src exists, so SetDirectory accepts it and only asks for a restart; Check and
        // Directory are locked after that.
        screen = game.Play("type JuliaDirectory " + Game.Src, "click Directory", "show");
        Assert.Contains("RestartMessage:", screen);
        Assert.Contains("[Check] (locked)\n[Directory] (locked)", screen);
        Assert.Contains("Start can't be used now", game.Play("click Start"));
    }

    [Fact]
    public void MainMenuLoadsTheModelAndListsLakesAndSpecies()
    {
        var screen = new Game().Play("click Start", "click Options", "show");
        // CountLakesAndSpecies counts the words after "lakes" and "species", and each line has two
        // paths.
        Assert.Contains("Message(Clone): Available Lakes: 2, Available Species: 2", screen);
        Assert.Contains("[Options]\n[Calculate]\n[Lake] (locked)\n", screen);
        Assert.Contains("LakeDropdown: *Clearwater | Greenmere", screen);
        Assert.Contains("SpeciesSlider: 1 (1 to 2)", screen);
    }

    [Theory]
    [InlineData(Species, "Could not find 'lakes' in general.config.txt!")]
    [InlineData("lakes\t./input/lakes/clearwater.config.txt\t./input/lakes/greenmere.config.txt\n" + Species, "Not enough lake config paths were found!")]
    [InlineData(Lakes + " \n" + Species, "Too many lake config paths were found!")]
    public void MainMenuWarnsOfAWrongLakesLine(string config, string warning)
    {
        Assert.Contains("Warning(Clone): " + warning, new Game(config).Show());
    }

    [Fact]
    public void OptionsAreShownAndKeptWhenTheMainMenuLoadsAgain()
    {
        var game = new Game();
        Assert.Contains("SpeciesIndex: 2", game.Play("click Start", "click Options", "choose LakeDropdown 1", "slide SpeciesSlider 2", "show"));
        // The trip to the lake and back through the pause menu keeps the lake choice, the species
        // and the unlocked Lake button.
        var screen = game.Play("click Calculate", "wait 0.5", "click Lake", "key Escape", "click MainMenu", "click Start", "click Options", "show");
        Assert.Contains("LakeDropdown: Clearwater | *Greenmere", screen);
        Assert.Contains("SpeciesIndex: 2", screen);
        Assert.Contains("[Lake]\n", screen);
        // Only the lake changes here, so the pair Clearwater and species 2 is new and is
        // calculated.
        Assert.Contains("Calculated: Lake (Clearwater), Species (2)", game.Play("choose LakeDropdown 0", "click Calculate", "wait 0.3", "show"));
    }

    [Fact]
    public void CalculateRunsTheModelForTheChosenLakeAndSpeciesOnce()
    {
        var game = new Game();
        var screen = game.Play("click Start", "click Calculate", "show");
        // While the model runs, all five buttons are locked.
        Assert.Contains("[Options] (locked)\n[Calculate] (locked)\n[Lake] (locked)\n[Documentation] (locked)\n[Back] (locked)\nCalculationMessage:", screen);
        screen = game.Play("wait 0.3", "show");
        Assert.Contains("Calculated: Lake (Clearwater), Species (1)", screen);
        Assert.Contains("[Calculate]\n[Lake]\n", screen);
        var clearwater = CharismaManager.DepthThree;
        Assert.Contains("The Result for Lake (Clearwater) and Species (1) is already calculated.", game.Play("click Calculate", "show"));
        Assert.Contains("Calculated: Lake (Greenmere), Species (1)", game.Play("click Options", "choose LakeDropdown 1", "click Calculate", "wait 0.3", "show"));
        // Greenmere gives a different series, and its light attenuation of 0.6 replaces
        // Clearwater's 0.3.
        Assert.NotEqual(clearwater, CharismaManager.DepthThree);
        Assert.Equal(0.6, CharismaManager.WaterLightAttenuation);
    }

    [Fact]
    public void CalculateWarnsWhenThereAreNoSpecies()
    {
        // With no species line, Values returns an empty array, so the count comes out as 2 lakes
        // and 0 species and Lake stays locked.
        var screen = new Game(Lakes).Play("click Start", "click Calculate", "show");
        Assert.Contains("Warning(Clone): Lake count or species count were not set or are 0", screen);
        Assert.Contains("[Calculate]\n[Lake] (locked)", screen);
    }

    [Fact]
    public void DocumentationOpensItsThreeAddresses()
    {
        Assert.Equal(3, Regex.Matches(new Game().Play("click Start", "click Documentation"), @"\[url\] https://").Count);
    }

    [Fact]
    public void MessagesVanishAfterTheirDisplayTime()
    {
        var game = new Game();
        // The first message is still there at 9.5 s and gone by 10.1 s, so its display time lies
        // between the two.
        Assert.Contains("Available Lakes", game.Play("wait 9.5", "show"));
        Assert.DoesNotContain("Available Lakes", game.Play("wait 0.6", "show"));
    }
}
