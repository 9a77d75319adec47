// Stand-in for the Julia-Unity plugin's installation manager, debugger interface and model loader.
// A Julia installation is stood for by the JULIA_DIR setting: an existing folder.
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace JuliaPlugin
{
    public interface IJuliaPluginDebugger
    {
        void DisplayMessage(string message);
        void DisplayWarning(string message);
        void DisplayError(string message);
    }

    // The plugin's component in the scene: the installation sub menu's buttons call it, and it holds the debugger.
    public class JuliaInstallationManager : MonoBehaviour
    {
        public static UnityEvent RequestPathOrDownload = new UnityEvent();
        public static UnityEvent RequestRestart = new UnityEvent();

        private static JuliaInstallationManager _instance;

        [SerializeField] private MonoBehaviour _debugger;
        [SerializeField] private TMP_InputField _directoryInputField;

        private void Awake()
        {
            _instance = this;
        }

        // Errors go to the debugger the scene hands the plugin, else to the log.
        internal static void ReportError(string error)
        {
            if (_instance && _instance._debugger is IJuliaPluginDebugger debugger) debugger.DisplayError(error);
            else Debug.LogError(error);
        }

        // Looks for the installation; without one asks for a path or a download.
        public static bool FindInstallation()
        {
            var directory = Environment.GetEnvironmentVariable("JULIA_DIR");
            if (Directory.Exists(directory)) return true;
            ReportError("No Julia installation found: enter its directory or download Julia.");
            RequestPathOrDownload.Invoke();
            return false;
        }

        public void Check()
        {
            if (FindInstallation()) Debug.Log("Julia installation found: " + Environment.GetEnvironmentVariable("JULIA_DIR"));
        }

        public void SetDirectory()
        {
            var directory = _directoryInputField.text;
            if (!Directory.Exists(directory))
            {
                ReportError("Julia directory not found: " + directory);
                return;
            }
            Debug.Log("Start the program again with JULIA_DIR=" + directory);
            RequestRestart.Invoke();
        }

        public void Download() => Application.OpenURL("https://julialang.org/downloads/");
    }

    public static class JuliaModelHandler
    {
        private const string ConfigPath = "./input/general.config.txt";

        // Includes the model's Julia files: binds its two entry points.
        public static void LoadModelDependencies()
        {
            JuliaBase.Instance.Start();
            if (!File.Exists(ConfigPath))
            {
                JuliaInstallationManager.ReportError("Model input not found: " + ConfigPath);
                throw new FileNotFoundException("Model input not found", ConfigPath);
            }
            JuliaBase.Instance.Define("count_lakes_and_species", args => Mgm.CountLakesAndSpecies(ConfigPath));
            JuliaBase.Instance.Define("CHARISMA_Unity", args => Mgm.CharismaUnity(ConfigPath, Convert.ToInt32(args[0]), Convert.ToInt32(args[1])));
        }
    }
}
