using MIRIVO.Cross.Logging;
using Newtonsoft.Json;
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace MIRIVO.Bg.BackgroundSys.BackgroundSysPipe
{
    /// <summary>
    /// Named pipe server: each client that connects receives the modules waiting for the EULA
    /// (module name to DLL path) as JSON, and the server then waits for the next client.
    /// </summary>
    public static class SysPipeServer
    {
        public const string PipeName = "MirivoSysPipe";

        /// <summary>
        /// Returns at once; a background thread serves the clients one after another.
        /// </summary>
        public static void Initialize()
        {
            try
            {
                new Thread(Serve) { IsBackground = true }.Start();
            }
            catch (Exception ex)
            {
                SysLoggingHelper.Log($"SysPipeServer.Initialize() Error: {ex}");
            }
        }

        private static void Serve()
        {
            while (true)
            {
                try
                {
                    using (var server = new NamedPipeServerStream(PipeName, PipeDirection.Out))
                    {
                        server.WaitForConnection();
                        using (var writer = new StreamWriter(server))
                        {
                            writer.Write(JsonConvert.SerializeObject(FeatureConfig.GetWaitingForEulaModule()));
                            writer.Flush();
                            // Waits until the client has read it all; pipes on other systems lack this.
                            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                            {
                                server.WaitForPipeDrain();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    SysLoggingHelper.Log($"SysPipeServer.Serve() Error: {ex}");
                }
            }
        }
    }
}
