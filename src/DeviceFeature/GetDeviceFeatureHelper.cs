/*
 * Decides whether a device feature is supported on this machine by applying rules from an embedded
 * JSON list. The static constructor loads the rule list once. IsFeatureSupport finds the first
 * rule for the feature, picks a predicate by the rule's method, runs it on the rule's Ids and
 * inverts the answer for Exclude rules. The platform predicate maps the baseboard product string,
 * read once through WMI and cached, to a Platform name. The hardware-cycle predicate reads a BIOS
 * setting through WMI and hands off to the platform predicate for one cycle. A failure at any step
 * yields false.
 */
using MIRIVO.Cross.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace MIRIVO.Bg.BackgroundSys.DeviceFeature
{
    public class GetDeviceFeatureHelper
    {
        #region datatype
        /// <summary>
        /// Selects which predicate in FeatureSupportIndentifier judges a rule; Newtonsoft fills the
        /// JSON Method field from either the name or the number.
        /// </summary>
        internal enum IndentifyMethod
        {
            Platform = 0,
            ELPSupportRule = 1,
        }
        /// <summary>
        /// Include keeps the predicate result and Exclude inverts it, so an Exclude rule whose Ids
        /// list this platform makes the feature unsupported here.
        /// </summary>
        internal enum IncludeOrExcludeId
        {
            Include = 0,
            Exclude = 1,
        }
        internal class FeatureSupportIndentifier
        {
            /// <summary>
            /// Maps each IndentifyMethod to its predicate. It stays null if the static constructor
            /// fails; every GetMethod call then throws, and IsFeatureSupport turns that into false.
            /// </summary>
            static Dictionary<IndentifyMethod, Func<List<string>, bool>> _methodMap;
            /// <summary>
            /// Kept as its own field because the hardware-cycle predicate calls it directly for the
            /// boundary cycle.
            /// </summary>
            static Func<List<string>, bool> PlatformIdentifier;
            static Func<List<string>, bool> ELPIdentifier;
            /// <summary>
            /// Builds the predicate that is true when the machine's Platform name appears in the
            /// rule's Ids.
            /// </summary>
            static Func<List<string>, bool> GetPlatformIdentifier()
            {
                return (List<string> platformList) =>
                {
                    try
                    {
                        bool isSupport = false;
                        Platform myPlatform = GetPlatformHelper.SsidToPlatform(Ssid);
                        SysLoggingHelper.Log($"Platform: {myPlatform}");
                        foreach ( var item in platformList)
                        {
                            // The enum name is compared with an ordinal, case-sensitive match, so
                            // JSON entries must spell names exactly as Platform declares them; a
                            // machine mapped to Unknown matches only a literal Unknown entry.
                            if (item == myPlatform.ToString())
                            {
                                isSupport = true;
                                break;
                            }
                        }
                        return isSupport;
                    }
                    catch (Exception ex)
                    {
                        SysLoggingHelper.Log($"GetPlatformIdentifier() Error: {ex}");
                        return false;
                    }
                };
            }

            /// <summary>
            /// Builds the predicate that judges support by the BIOS hardware cycle string, shaped
            /// as a number, the letter C, then a number; the Ids list is consulted only when the
            /// cycle is exactly 23C2.
            /// </summary>
            static Func<List<string>, bool> GetELPIdentifier()
            {
                return (List<string> platformList) =>
                {
                    try
                    {
                        var hwCycle = HwCycle;
                        SysLoggingHelper.Log("HW Cycle: " + hwCycle);
                        // When no cycle is reported, because the query failed or the setting is
                        // absent, the feature is treated as supported.
                        if (string.IsNullOrEmpty(hwCycle))
                        {
                            return true;
                        }

                        // Splits on the first C, so "22C3" gives fy 22 and cyc 3. A string with no
                        // C makes IndexOf return -1, Substring throws, and the catch returns
                        // false.
                        int fy = int.Parse(hwCycle.Substring(0, hwCycle.IndexOf("C")));
                        int cyc = int.Parse(hwCycle.Substring(hwCycle.IndexOf("C")+1));
                        // Worked cases: 22C3 gives true, 23C1 gives true, 23C2 lets the platform
                        // list decide, 23C3 gives false and 24C1 gives false.
                        if (fy == 23)
                        {
                            if (cyc == 2)
                            {
                                return PlatformIdentifier(platformList);
                            }
                            else
                            {
                                return cyc < 2;
                            }
                        }
                        else
                        {
                            return fy < 23;
                        }
                    }
                    catch (Exception ex)
                    {
                        SysLoggingHelper.Log($"GetIsSupportSystemControlIdentifier() Error: {ex}");
                        return false;
                    }
                };
            }
            /// <summary>
            /// Runs once before first use; both predicates are built before the map so the map
            /// never holds null delegates.
            /// </summary>
            static FeatureSupportIndentifier()
            {
                try
                {
                    PlatformIdentifier = GetPlatformIdentifier();
                    ELPIdentifier = GetELPIdentifier();
                    _methodMap = new Dictionary<IndentifyMethod, Func<List<string>, bool>>()
                    {
                        { IndentifyMethod.Platform, PlatformIdentifier},
                        { IndentifyMethod.ELPSupportRule, ELPIdentifier},
                    };
                }
                catch (Exception ex)
                {
                    SysLoggingHelper.Log($"FeatureSupportIndentifier() Error: {ex}");
                }
            }
            /// <summary>
            /// Returns null for an unmapped method; IsFeatureSupport then invokes null, and the
            /// exception it raises is caught there as false.
            /// </summary>
            public static Func<List<string>, bool> GetMethod(IndentifyMethod methodId)
            {
                if (_methodMap.ContainsKey(methodId))
                {
                    return _methodMap[methodId];
                } 
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// One rule from the JSON list, filled by Newtonsoft through its public fields.
        /// </summary>
        internal class DeviceFeature
        {
            public FeatureName Feature;
            public List<string> Ids;
            public IncludeOrExcludeId IncludeOrExcludeId;
            public IndentifyMethod Method;
        }
        #endregion

        /// <summary>
        /// Null if the embedded resource is missing or cannot be parsed; IsFeatureSupport then
        /// throws while enumerating and returns false for every feature.
        /// </summary>
        static List<DeviceFeature> _deviceFeatureList;
        /// <summary>
        /// Must equal the embedded resource's manifest name exactly, or JsonLoader returns null.
        /// </summary>
        static string jsonPath = "MIRIVO.Bg.BackgroundSys.JSON.SysDeviceFeatureList.json";
        /// <summary>
        /// Cache for Ssid: null means not yet read, and an empty string means it was read and
        /// nothing was found; both outcomes are cached.
        /// </summary>
        static string _ssid = null;
        static string _hwCycle = null;

        static GetDeviceFeatureHelper()
        {
            try
            {
                _deviceFeatureList = JsonHelper.JsonLoader<List<DeviceFeature>>(jsonPath);
            }
            catch (Exception ex)
            {
                SysLoggingHelper.Log($"GetDeviceFeatureHelper() Error: {ex}");
            }
        }

        /// <summary>
        /// Only the first rule for a feature counts, and later duplicates are ignored. A feature
        /// with no rule gives false, and so does any exception.
        /// </summary>
        public static bool IsFeatureSupport(FeatureName queryFeature)
        {
            try
            {
                foreach (var item in _deviceFeatureList)
                {
                    if (queryFeature == item.Feature)
                    {
                        var result = FeatureSupportIndentifier.GetMethod(item.Method).Invoke(item.Ids);
                        // Example: a Platform rule whose Ids list this machine's platform, marked
                        // Exclude, gets true from the predicate and returns false.
                        return item.IncludeOrExcludeId == IncludeOrExcludeId.Include ? result : !result;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                SysLoggingHelper.Log($"IsFeatureSupport() Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// On first use, reads the Product property of each baseboard through WMI and keeps the
        /// first non-empty value. Later calls return the cached value without querying again.
        /// </summary>
        private static string Ssid
        {
            get
            {
                if (_ssid != null)
                {
                    return _ssid;
                }
                try
                {
                    using (ManagementObjectSearcher baseboard = new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard"))
                    using (ManagementObjectCollection boards = baseboard.Get())
                    {
                        foreach (ManagementObject item in boards)
                        {
                            string result = (string)item.Properties["Product"].Value;
                            if (!String.IsNullOrEmpty(result))
                            {
                                _ssid = result;
                                SysLoggingHelper.Log("SSID: " + _ssid);
                                return _ssid;
                            }
                        }
                    }
                    // No board reported a product. Caching the empty string stops the WMI query
                    // from being repeated.
                    _ssid = "";
                    SysLoggingHelper.Log("SSID is null");
                    return _ssid;
                }
                catch
                {
                    _ssid = "";
                    SysLoggingHelper.Log("SSID is null");
                    return _ssid;
                }
            }
        }

        /// <summary>
        /// Returns the value of the BIOS setting named "HW Platform Cycle", matching the name
        /// case-insensitively. It returns an empty string if the setting is absent or the query
        /// fails, and the query runs on every call.
        /// </summary>
        private static string HwCycle
        {
            get
            {
                if (!String.IsNullOrEmpty(_hwCycle))
                {
                    return _hwCycle;
                }
                try
                {
                    ManagementScope ms = new ManagementScope(@"\\.\ROOT\hp\instrumentedBIOS");
                    ms.Connect();
                    ObjectQuery q = new ObjectQuery("SELECT Name, Value FROM HP_BIOSSetting");
                    using (ManagementObjectSearcher s = new ManagementObjectSearcher(ms, q))
                    using (ManagementObjectCollection items = s.Get())
                    {
                        string result = string.Empty;
                        foreach (var item in items.OfType<ManagementObject>())
                        {
                            // Each returned object is disposed as soon as it has been examined,
                            // including the one that matched.
                            using (item)
                            {
                                if (item.Properties["Name"].Value.ToString().Equals("HW Platform Cycle", StringComparison.OrdinalIgnoreCase))
                                {
                                    result = item.Properties["Value"].Value.ToString();
                                    break;
                                }
                            }
                        }
                        return result;
                    }
                }
                catch (Exception ex)
                {
                    SysLoggingHelper.Log($"HwCycle: {ex}");
                    return string.Empty;
                }
            }
        }
    }
}
