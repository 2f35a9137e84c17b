/*
 * Maps a baseboard product string to a Platform value using an embedded JSON table that the static
 * constructor loads once. The first table entry whose Ssid list holds an exact match wins, and no
 * match or any error yields Unknown.
 */
using MIRIVO.Cross.Logging;
using System;
using System.Collections.Generic;
using System.Management;

namespace MIRIVO.Bg.BackgroundSys.DeviceFeature
{
    public class GetPlatformHelper
    {
        static List<PlatfromSsidMap> _platformList;
        static string jsonPath = "MIRIVO.Bg.BackgroundSys.JSON.PlatformList.json";

        static GetPlatformHelper()
        {
            // Null if loading fails; SsidToPlatform then throws while enumerating and returns
            // Unknown.
            _platformList = JsonHelper.JsonLoader<List<PlatfromSsidMap>>(jsonPath);
        }

        public static Platform SsidToPlatform(string ssid)
        {
            try
            {
                foreach (var item in _platformList)
                {
                    foreach (var ssidItem in item.Ssid)
                    {
                        // Ordinal, case-sensitive comparison, so SSID strings in the JSON must
                        // match the WMI value exactly.
                        if (ssid == ssidItem)
                        {
                            return item.PlatformName;
                        }
                    }

                }
                return Platform.Unknown;
            }
            catch (Exception ex)
            {
                SysLoggingHelper.Log($"GetPlatformHelper.SsidToPlatform() Error: {ex}");
                return Platform.Unknown;
            }
        }

        internal class PlatfromSsidMap
        {
            public Platform PlatformName;
            public List<string> Ssid;
        }
    }
}
