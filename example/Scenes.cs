// The game's two scenes, built in code as the scene files would hold them: objects, serialized fields and wired buttons.
// Art is a blank placeholder: objects and boxes, nothing drawn but what Drawn prints.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using JuliaPlugin;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each builder makes objects with Obj, attaches components with Add, which fills their private
/// serialized fields by reflection, and wires listeners; Engine.Load runs a builder and only then
/// sends Awake and OnEnable, so every field set here is in place before a component's own Awake.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Terraces go on this layer, and PlantGenerator's mask is 1 &lt;&lt; 8 = 256, the bit for this
    /// layer alone.
    /// </summary>
    private const int LakeBedLayer = 8;

    // Prints what the open scene draws.
    public static Action<TextWriter> Drawn { get; private set; }

    /// <summary>
    /// Must run before Engine.Load; Load and SceneManager.LoadScene look builders up by these
    /// names, and an unregistered name throws KeyNotFoundException from the dictionary.
    /// </summary>
    public static void Register()
    {
        Engine.Scenes["MainMenu"] = MainMenuScene;
        Engine.Scenes["SampleScene"] = LakeScene;
    }

    private static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        var o = new GameObject(name);
        // worldPositionStays is false, so a child keeps its local position relative to the parent.
        if (parent != null) o.transform.SetParent(parent.transform, false);
        // An inactive parent hides its children through activeInHierarchy even when their own
        // active flag is true.
        o.SetActive(active);
        return o;
    }

    // Adds a component and sets its serialized fields.
    private static T Add<T>(GameObject o, params (string field, object value)[] fields) where T : Component, new()
    {
        var component = o.AddComponent<T>();
        foreach (var (field, value) in fields)
        {
            // Only non-public instance fields are searched, so a public field or a misspelled name
            // gives null and SetValue throws NullReferenceException; a value of the wrong type
            // throws ArgumentException, and either stops the scene build.
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);
        }
        return component;
    }

    private static TextMeshProUGUI Text(string name, GameObject parent, string text = "", bool active = true)
    {
        var component = Obj(name, parent, active).AddComponent<TextMeshProUGUI>();
        component.text = text;
        return component;
    }

    private static Button Btn(string name, GameObject parent) => Obj(name, parent).AddComponent<Button>();

    private static Slider Slider(string name, GameObject parent, float min, float max)
    {
        var slider = Obj(name, parent).AddComponent<Slider>();
        // Whole numbers only, and the value starts at the minimum, so DayLength and SpeciesSlider
        // both start at 1.
        slider.wholeNumbers = true;
        (slider.minValue, slider.maxValue, slider.value) = (min, max, min);
        return slider;
    }

    /// <summary>
    /// Builds a MessageDisplay with its container and three prefabs; both scenes call this and each
    /// gets its own.
    /// </summary>
    private static MessageDisplay Messages()
    {
        var o = Obj("MessageDisplay");
        var container = Obj("Messages", o);
        GameObject Prefab(string name)
        {
            var prefab = new GameObject(name);
            // Each prefab's Message points at the prefab's own text; Engine.Clone remaps that
            // reference, so a copy's Message writes to the copy's text.
            Add<Message>(prefab, ("_messageText", prefab.AddComponent<TextMeshProUGUI>()));
            // As assets the prefabs leave the scene's object list, get no Awake or Update, and do
            // not appear in the Show command.
            Engine.MakeAsset(prefab);
            return prefab;
        }
        return Add<MessageDisplay>(o, ("_messagePrefab", Prefab("Message")), ("_warningMessagePrefab", Prefab("Warning")),
            ("_errorMessagePrefab", Prefab("Error")), ("_messageContainer", container.transform));
    }

    private static void MainMenuScene()
    {
        // Cleared first, so after returning from the lake Show prints no scene lines for the menu.
        Drawn = null;
        var display = Messages();

        var startPanel = Obj("StartPanel");
        var start = Btn("Start", startPanel);
        var installation = Btn("Installation", startPanel);
        var exit = Btn("Exit", startPanel);
        // Starts inactive, as do the submenu buttons and both messages below; at first the start
        // panel shows only Start, Installation and Exit.
        var headline = Text("InstallationHeadline", startPanel, "Julia Installation", false).gameObject;
        var subButtons = Obj("InstallationButtons", startPanel, false);
        var check = Btn("Check", subButtons);
        var directory = Btn("Directory", subButtons);
        // The same input field goes to StartMenu and to JuliaInstallationManager, so both work on
        // one text.
        var directoryField = Obj("JuliaDirectory", subButtons).AddComponent<TMP_InputField>();
        var download = Btn("Download", subButtons);
        var close = Btn("Close", subButtons);
        var pathMessage = Text("PathMessage", startPanel, "No Julia installation found: enter the directory of Julia, or download it.", false);
        var restartMessage = Text("RestartMessage", startPanel, "Julia directory set: please restart the application.", false);
        var startMenu = Add<StartMenu>(startPanel, ("_startButton", start), ("_installationButton", installation), ("_exitButton", exit),
            ("_subHeadline", headline), ("_subButtons", subButtons), ("_checkButton", check), ("_directoryButton", directory),
            ("_directoryInputField", directoryField), ("_downloadButton", download), ("_closeButton", close),
            ("_restartMessage", restartMessage.gameObject), ("_restartMessageText", restartMessage),
            ("_pathMessage", pathMessage.gameObject), ("_pathMessageText", pathMessage));
        var julia = Add<JuliaInstallationManager>(Obj("JuliaInstallationManager"), ("_debugger", display), ("_directoryInputField", directoryField));

        // Hidden at first; the Start button's two listeners swap it in for the start panel, and
        // Back swaps them back.
        var mainPanel = Obj("MainMenuPanel", active: false);
        var options = Btn("Options", mainPanel);
        var calculate = Btn("Calculate", mainPanel);
        var lake = Btn("Lake", mainPanel);
        var documentation = Btn("Documentation", mainPanel);
        var back = Btn("Back", mainPanel);
        var calculationMessage = Text("CalculationMessage", mainPanel, "Calculating...", false);
        var mainMenu = Add<MainMenu>(mainPanel, ("_optionsButton", options), ("_calculationButton", calculate), ("_lakeButton", lake),
            ("_remainingButtons", new[] { documentation, back }), ("_calculationMessage", calculationMessage.gameObject),
            ("_calculationMessageText", calculationMessage));

        // A child of the main panel: Back hides it along with the panel through activeInHierarchy,
        // but its own active flag stays true, so once opened it is still open when the main panel
        // comes back.
        var optionsPanel = Obj("OptionsPanel", mainPanel, false);
        var optionsMenu = Add<OptionsMenu>(optionsPanel, ("_lakeDropdown", Obj("LakeDropdown", optionsPanel).AddComponent<TMP_Dropdown>()),
            ("_speciesSlider", Slider("SpeciesSlider", optionsPanel, 1, 10)), ("_speciesIndexDisplayer", Text("SpeciesIndex", optionsPanel)));
        var charisma = Add<CharismaManager>(Obj("CharismaManager"), ("_mainMenu", mainMenu), ("_optionsMenu", optionsMenu));

        start.onClick.AddListener(() => startPanel.SetActive(false));
        // Listeners run in the order added, so the start panel goes off before the main panel
        // comes on.
        start.onClick.AddListener(() => mainPanel.SetActive(true));
        installation.onClick.AddListener(startMenu.OpenInstalltionSubMenu);
        // Added after OpenInstalltionSubMenu, so Close ends up interactable whatever that method
        // sets on it.
        installation.onClick.AddListener(() => close.interactable = true);
        exit.onClick.AddListener(startMenu.CloseApplication);
        check.onClick.AddListener(julia.Check);
        directory.onClick.AddListener(julia.SetDirectory);
        download.onClick.AddListener(julia.Download);
        close.onClick.AddListener(startMenu.CloseInstalltionSubMenu);
        options.onClick.AddListener(() => optionsPanel.SetActive(true));
        calculate.onClick.AddListener(charisma.CHARISMA);
        lake.onClick.AddListener(mainMenu.LoadLakeScene);
        documentation.onClick.AddListener(mainMenu.OpenDocumentation);
        back.onClick.AddListener(() => mainPanel.SetActive(false));
        back.onClick.AddListener(() => startPanel.SetActive(true));
    }

    /// <summary>
    /// Each call makes a new material with the same starting values, so the three water materials
    /// can be changed apart; Drawn reads two of them back.
    /// </summary>
    private static Material WaterMaterial(string name)
    {
        var material = new Material { name = name };
        material.SetColor(Shader.PropertyToID("mainColor"), new Color(0.2f, 0.5f, 0.6f, 0.3f));
        material.SetColor(Shader.PropertyToID("depthColor"), new Color(0.1f, 0.3f, 0.4f, 0.5f));
        material.SetFloat(Shader.PropertyToID("depthColorMultiplier"), 30);
        material.SetFloat(Shader.PropertyToID("fogDensityExponent"), 0.8f);
        return material;
    }

    private static void LakeScene()
    {
        Messages();

        var player = Obj("Player");
        // Starts above the water surface at y = 0; with the camera 0.8 higher, the view is at y =
        // 2.8.
        player.transform.position = new Vector3(0, 2, 0);
        var controller = player.AddComponent<CharacterController>();
        var camera = Obj("Camera", player);
        camera.transform.localPosition = new Vector3(0, 0.8f, 0);
        var cameraController = Add<CameraController>(camera, ("_cameraBody", player.transform));
        // The effect plane and turbidity sphere are inactive children of the camera and move with
        // it.
        var effectPlane = Obj("WaterEffectPlane", camera, false);
        var turbiditySphere = Obj("TurbiditySphere", camera, false);
        Add<CameraMover>(player, ("_controller", controller), ("_camera", camera.transform));

        // The water volume reaches from the surface at 0 down to the deepest lake bed.
        var water = Obj("Water");
        var volume = water.AddComponent<BoxCollider>();
        (volume.isTrigger, volume.center, volume.size) = (true, new Vector3(0, -2.5f, 0), new Vector3(6, 5, 6));
        // The Image's colour is what Drawn prints for the water effect.
        var effectImage = water.AddComponent<Image>();
        var waterEffect = Add<WaterEffectManager>(water, ("_waterEffectPlane", effectPlane), ("_waterTurbiditySphere", turbiditySphere));
        Material surface = WaterMaterial("Water"), turbidity = WaterMaterial("WaterTurbidity"), surfaceTurbidity = WaterMaterial("WaterSurfaceTurbidity");
        var waterManager = Add<WaterManager>(water, ("_waterMaterial", surface), ("_waterTurbidityMaterial", turbidity),
            ("_waterSurfaceTurbidityMaterial", surfaceTurbidity), ("_waterEffectManager", waterEffect), ("_waterEffectImage", effectImage),
            ("_warmMainColor", new Color(0.2f, 0.7f, 0.5f)), ("_coldMainColor", new Color(0.2f, 0.4f, 0.8f)),
            ("_warmDepthColor", new Color(0.1f, 0.4f, 0.2f)), ("_coldDepthColor", new Color(0.1f, 0.2f, 0.5f)),
            ("_warmEffectColor", new Color(0.3f, 0.6f, 0.3f)), ("_coldEffectColor", new Color(0.2f, 0.3f, 0.6f)));

        // The lake bed: four terraces, one in each depth band below the water corners' surface.
        var cornerPosPos = Obj("WaterCornerPosPos");
        cornerPosPos.transform.position = new Vector3(3, 0, 3);
        var cornerNegNeg = Obj("WaterCornerNegNeg");
        cornerNegNeg.transform.position = new Vector3(-3, 0, -3);
        var bed = Obj("LakeBed");
        float[] bedDepths = { 0.45f, 1.4f, 2.9f, 4.9f };
        for (var i = 0; i < bedDepths.Length; i++)
        {
            var terrace = Obj("Terrace" + (i + 1), bed);
            terrace.layer = LakeBedLayer;
            var box = terrace.AddComponent<BoxCollider>();
            (box.center, box.size) = (new Vector3(-2.25f + 1.5f * i, -bedDepths[i] - 0.5f, 0), new Vector3(1.5f, 1, 6));
        }
        var plants = Obj("Plants");
        // Four prefabs, Plant1 to Plant4, each only a Plant component, turned into assets so they
        // are copied rather than run.
        var plantPrefabs = Enumerable.Range(1, 4).Select(i =>
        {
            var prefab = new GameObject("Plant" + i);
            prefab.AddComponent<Plant>();
            Engine.MakeAsset(prefab);
            return prefab;
        }).ToArray();
        // Four biomass materials, matching the prefab count; Drawn prints their biomassScale in
        // this order.
        var biomassMaterials = Enumerable.Range(1, 4).Select(i => new Material { name = "PlantBiomass" + i }).ToArray();
        var plantGenerator = Add<PlantGenerator>(Obj("PlantGenerator"), ("_hitLayerMask", (LayerMask)(1 << LakeBedLayer)),
            ("_plantMaterial", new Material { name = "Plant" }), ("_biomassScalingMaterials", biomassMaterials), ("_plantPrefabs", plantPrefabs),
            ("_waterCornerPosPos", cornerPosPos), ("_waterCornerNegNeg", cornerNegNeg), ("_plantCollection", plants));

        var panel = Obj("DataPanel");
        var dataDisplayer = Add<DataDisplayer>(panel, ("_lakeNameDisplay", Text("LakeName", panel)), ("_speciesIndexDisplay", Text("Species", panel)),
            ("_turbidityDisplay", Text("Turbidity", panel)), ("_irradianceDisplay", Text("Irradiance", panel)), ("_dayDisplay", Text("Day", panel)),
            ("_temperatureDisplay", Text("Temperature", panel)), ("_plantCountDisplay", Text("PlantCount", panel)), ("_plantGenerator", plantGenerator));

        // Built at the root, not under the pause menu, so it can be active while the menu is
        // hidden.
        var pauseSign = Text("PauseSign", null, "Paused", false).gameObject;
        var pauseMenuObject = Obj("PauseMenu", active: false);
        var dayLength = Slider("DayLength", pauseMenuObject, 1, 40);
        var dayLengthText = Text("DayLengthText", pauseMenuObject);
        var resume = Btn("Resume", pauseMenuObject);
        var controls = Btn("Controls", pauseMenuObject);
        var toMainMenu = Btn("MainMenu", pauseMenuObject);
        // Lists the keys and axes by the same names the key and axis commands take.
        var controlsOverview = Text("ControlsOverview", null, "Mouse X/Y: look, Horizontal/Vertical: move, Space: up, LeftShift: down, " +
            "V: faster, C: along the view, B: water effect, Escape: pause", false).gameObject;
        var pauseMenu = Add<PauseMenu>(pauseMenuObject, ("_subMenu", controlsOverview), ("_dayLengthSlider", dayLength), ("_dayLengthDisplayer", dayLengthText));
        var pause = Add<PauseSimulationManager>(Obj("PauseSimulationManager"), ("_pauseSign", pauseSign), ("_pauseMenu", pauseMenuObject),
            ("_controlsOverview", controlsOverview), ("_cameraController", cameraController));
        // 0.25 s is 12.5 of the Engine's 0.02 s frames.
        var simulation = Add<SimulationManager>(Obj("SimulationManager"), ("_dayLengthInSeconds", 0.25f), ("_waterManager", waterManager),
            ("_plantGenerator", plantGenerator), ("_dataDisplayer", dataDisplayer), ("_pauseSimulationManager", pause));

        dayLength.onValueChanged.AddListener(_ => pauseMenu.UpdateDayLengthSliderDisplay());
        // Added after the display listener, so the label updates first on each slider change.
        dayLength.onValueChanged.AddListener(_ => simulation.UpdateWaitForDayLength());
        resume.onClick.AddListener(pause.ManuallyClosePauseMenu);
        controls.onClick.AddListener(pauseMenu.OpenSettings);
        toMainMenu.onClick.AddListener(pauseMenu.ReturnToMainMenu);

        // Property IDs are looked up once; they use the same names WaterMaterial sets.
        int mainColor = Shader.PropertyToID("mainColor"), depthColor = Shader.PropertyToID("depthColor"), biomassScale = Shader.PropertyToID("biomassScale");
        int multiplier = Shader.PropertyToID("depthColorMultiplier"), fog = Shader.PropertyToID("fogDensityExponent");
        // The closure holds this build's objects; the next scene build replaces it, or clears it
        // in the main menu.
        Drawn = w =>
        {
            w.WriteLine($"water: main {surface.GetColor(mainColor)}, depth {surface.GetColor(depthColor)}");
            w.WriteLine($"turbidity: depth colour multiplier {turbidity.GetFloat(multiplier):F2}, fog density exponent {turbidity.GetFloat(fog):F2}");
            w.WriteLine($"water effect: {(effectPlane.activeSelf ? "on" : "off")}, {effectImage.color}");
            // Only direct, active children of Plants count as grown.
            var grown = Enumerable.Range(0, plants.transform.childCount).Select(plants.transform.GetChild).Where(t => t.gameObject.activeSelf).ToArray();
            w.WriteLine("plants: " + string.Join(", ", plantPrefabs.Select(prefab =>
            {
                // Copies are matched by the name Engine.Clone gives, prefab name plus "(Clone)";
                // Plant2 copies of height 1 and 2 print "Plant2 2 (mean height 1.50)", and an
                // empty band prints 0 because Average throws on no elements.
                var band = grown.Where(t => t.gameObject.name == prefab.name + "(Clone)").Select(t => t.GetComponent<Plant>().Heigth).ToArray();
                return $"{prefab.name} {band.Length} (mean height {(band.Length > 0 ? band.Average() : 0):F2})";
            })));
            w.WriteLine("biomass scales: " + string.Join(", ", biomassMaterials.Select(m => m.GetFloat(biomassScale).ToString("F2"))));
            w.WriteLine($"pause sign: {(pauseSign.activeSelf ? "shown" : "hidden")}, cursor: {Cursor.lockState}");
            // Pitch comes from the camera's local rotation and yaw from the player, both through
            // Signed so turns either way read as + or -.
            w.WriteLine($"camera: position {camera.transform.position}, pitch {Signed(camera.transform.localRotation.eulerAngles.x):F1}, " +
                $"yaw {Signed(player.transform.rotation.eulerAngles.y):F1}");
        };
    }

    /// <summary>
    /// Maps 0 to 360 degrees onto -180 to 180: 350 gives -10, 180 stays 180 and 181 gives -179.
    /// </summary>
    private static float Signed(float degrees) => degrees > 180 ? degrees - 360 : degrees;
}
