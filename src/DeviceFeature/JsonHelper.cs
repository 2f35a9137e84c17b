/*
 * Deserializes an embedded resource of this assembly into T with Newtonsoft.Json. If anything
 * fails, it logs the error and returns default(T).
 */
using MIRIVO.Cross.Logging;
using System;
using System.IO;
using System.Reflection;

namespace MIRIVO.Bg.BackgroundSys.DeviceFeature
{
    public class JsonHelper
    {
        public static T JsonLoader<T>(string name)
        {
            T returnObj = default(T);

            try
            {
                // An unknown resource name gives a null stream, so the StreamReader constructor
                // throws and the catch leaves default(T) to be returned.
                using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
                {
                    StreamReader reader = new StreamReader(s);
                    returnObj = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
                }
            }
            catch (Exception ex)
            {
                SysLoggingHelper.Log($"JsonLoader Error: {ex}");
            }

            return returnObj;
        }
    }
}
