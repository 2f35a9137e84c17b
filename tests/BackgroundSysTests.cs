/*
 * Tests for mapping board SSIDs to platforms, the feature support rules, the list of module DLL
 * paths, the pipe server's JSON reply and loading JSON resources. The pipe test changes static
 * state: it writes into the dictionary from FeatureConfig.GetWaitingForEulaModule before starting
 * the server, so the server's reply carries that entry.
 */
using MIRIVO.Bg.BackgroundSys;
using MIRIVO.Bg.BackgroundSys.BackgroundSysPipe;
using MIRIVO.Bg.BackgroundSys.DeviceFeature;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using Xunit;

namespace MIRIVO.Bg.BackgroundSys.Tests
{
    // This machine has no WMI: the board SSID and the HW cycle both read "".
    public class BackgroundSysTests
    {
        [Fact]
        public void SsidToPlatform_MapsShippedSsidsAndFallsBackToUnknown()
        {
            Assert.Equal(Platform.Rainer, GetPlatformHelper.SsidToPlatform("8A10"));
            Assert.Equal(Platform.Rainer, GetPlatformHelper.SsidToPlatform("8A11"));
            Assert.Equal(Platform.Baffin, GetPlatformHelper.SsidToPlatform("8A20"));
            // Both an empty SSID and one not in the list fall back to Unknown.
            Assert.Equal(Platform.Unknown, GetPlatformHelper.SsidToPlatform(""));
            Assert.Equal(Platform.Unknown, GetPlatformHelper.SsidToPlatform("FFFF"));
        }

        [Fact]
        public void IsFeatureSupport_AppliesRuleAndIncludeOrExclude()
        {
            Assert.False(GetDeviceFeatureHelper.IsFeatureSupport(FeatureName.PartialDisplay));
            Assert.True(GetDeviceFeatureHelper.IsFeatureSupport(FeatureName.Magnifier));
            Assert.True(GetDeviceFeatureHelper.IsFeatureSupport(FeatureName.SmartCamera));
            Assert.False(GetDeviceFeatureHelper.IsFeatureSupport(FeatureName.DisplayControl));
        }

        [Fact]
        public void GetDllPath_ListsSupportedModulesBesideTheProgram()
        {
            string folder = Path.GetDirectoryName(typeof(FeatureConfig).Assembly.Location);
            var paths = FeatureConfig.GetDllPath();

            // The keys are sorted because the test does not rely on the dictionary's order.
            Assert.Equal(new[] { "MIRIVO.Sys.Magnifier", "MIRIVO.Sys.SmartCamera" }, paths.Keys.OrderBy(k => k));
            foreach (var item in paths)
            {
                // For example, the Magnifier entry is expected to be the program's folder followed
                // by \MIRIVO.Sys.Magnifier.dll.
                Assert.Equal(folder + @"\" + item.Key + ".dll", item.Value);
            }
        }

        [Fact]
        public void PipeServer_SendsModulesWaitingForEula()
        {
            // The test only works if each call returns the same dictionary that the server later
            // serializes.
            FeatureConfig.GetWaitingForEulaModule()["MIRIVO.Sys.Magnifier"] = @"C:\Mirivo\MIRIVO.Sys.Magnifier.dll";
            SysPipeServer.Initialize();

            using (var client = new NamedPipeClientStream(".", SysPipeServer.PipeName, PipeDirection.In))
            {
                // Initialize returns before the thread creates the pipe, so Connect waits up to
                // 10000 ms.
                client.Connect(10000);
                // ReadToEnd finishes when the server disposes its end after the write.
                var modules = JsonConvert.DeserializeObject<Dictionary<string, string>>(new StreamReader(client).ReadToEnd());
                Assert.Equal(@"C:\Mirivo\MIRIVO.Sys.Magnifier.dll", modules["MIRIVO.Sys.Magnifier"]);
            }
        }

        [Fact]
        public void JsonLoader_MissingResourceGivesNull()
        {
            Assert.Null(JsonHelper.JsonLoader<List<string>>("MIRIVO.Bg.BackgroundSys.JSON.Missing.json"));
        }
    }
}
