/*
 * Builds the table of feature module DLLs to load, keeping only the features that
 * GetDeviceFeatureHelper reports as supported on this machine. App.LoadDlls uses each key as the
 * namespace of the Entry type it creates. A null result makes that loading loop throw, and its
 * catch leaves no modules loaded.
 */
using MIRIVO.Bg.BackgroundSys.DeviceFeature;
using MIRIVO.Cross.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace MIRIVO.Bg.BackgroundSys
{
    public static class FeatureConfig
    {
        /// <summary>
        /// A new feature needs an entry here, a FeatureName value and a JSON rule; without a rule
        /// IsFeatureSupport returns false and the DLL is never listed.
        /// </summary>
        private static Dictionary<FeatureName, string> _featureDllFile = new Dictionary<FeatureName, string>()
        {
            { FeatureName.PartialDisplay, "PartialDisplay"},
            { FeatureName.Magnifier, "Magnifier"},
            { FeatureName.SmartCamera, "SmartCamera"},
            { FeatureName.DisplayControl, "DisplayControl"}
        };

        /// <summary>
        /// GetWaitingForEulaModule hands this dictionary out by reference, so every caller shares
        /// and can change this one instance.
        /// </summary>
        private static Dictionary<string, string> _waitingForApplyEulaDictionary = new Dictionary<string, string>();  // string is <Dll name, Dll path>
        const string _mirivoSysNameSpace = "MIRIVO.Sys.";

        public static Dictionary<string, string> GetWaitingForEulaModule()
        {
            return _waitingForApplyEulaDictionary;
        }

        /// <summary>
        /// Returns module name to DLL path for each supported feature, e.g.
        /// "MIRIVO.Sys.Magnifier" to "&lt;exe folder&gt;\MIRIVO.Sys.Magnifier.dll". On error it
        /// returns null rather than a partial table.
        /// </summary>
        public static Dictionary<string, string> GetDllPath()
        {
            try
            {
                Dictionary<string, string> featureDllPath = new Dictionary<string, string>();
                // Module DLLs are expected in the same folder as the executing assembly.
                var bgpPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                foreach (var item in _featureDllFile)
                {
                    bool isSupport = GetDeviceFeatureHelper.IsFeatureSupport(item.Key);
                    SysLoggingHelper.Log($"{item.Value} Support: {isSupport}");
                    if (isSupport)
                    {
                        // The key doubles as the namespace that holds the Entry type, so a
                        // module's DLL file name and its namespace must agree.
                        var dllFileName = $"{_mirivoSysNameSpace}{item.Value}";
                        featureDllPath.Add(dllFileName, bgpPath + @"\" + dllFileName + ".dll");
                    }
                }
                return featureDllPath;
            }
            catch(Exception ex)
            {
                SysLoggingHelper.Log($"GetDllPath() Error: {ex}");
                return null;
            }
        }
    }
}
