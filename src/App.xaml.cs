using MIRIVO.Bg.BackgroundBasic;
using MIRIVO.Bg.BackgroundSys.DeviceFeature;
using MIRIVO.Bg.BackgroundSys;
using MIRIVO.Bg.CommonLib;
using MIRIVO.Cross.Logging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using Forms = System.Windows.Forms;

namespace MIRIVO.Bg.BackgroundSys
{
    public partial class App : Application
    {
        private static Mutex singleInstanceMutex = new Mutex(true, Assembly.GetExecutingAssembly().GetName().Name);
        private static Mutex _sysProcessExistMutex = null;
        const string _processExistString = "MirivoSysExist";
        static Dictionary<string, IBackgroundProject> _assemblyTable = null;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                SysLoggingHelper.Log($"BackgroundSys start");
                if (!singleInstanceMutex.WaitOne(TimeSpan.Zero, true))
                {
                    App.Current.Shutdown();
                    return;
                }

                try
                {
                    bool result = CppHelper.ProtectProcess();
                    SysLoggingHelper.Log($"Create Sys as Protected Process: {result}");
                }
                catch (Exception ex)
                {
                    // ignore CppHelper.ProtectProcess() execution failure in debug mode. 
                    SysLoggingHelper.Log($"Create Sys as Protected Process Error: {ex}");
                }

#if !DEBUG
                bool createdNew = false;
                MutexSecurity mutexSecurity = new MutexSecurity();
                mutexSecurity.AddAccessRule(new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.Modify | MutexRights.Synchronize, AccessControlType.Allow));
                Mutex.TryOpenExisting(_processExistString, out _sysProcessExistMutex);
                if (_sysProcessExistMutex == null)
                {
                    _sysProcessExistMutex = new Mutex(true, _processExistString, out createdNew, mutexSecurity);
                }
                else
                {
                    App.Current.Shutdown();
                    return;
                }

                if (RestartManagerWrapper.IsRestartManagerSupported)
                {
                    RestartManagerWrapper.RegisterApplicationRestart(null, 0);
                }
#endif
                AppDomain.CurrentDomain.ProcessExit += CurrentDomain_ProcessExit;
                SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
                SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
                SystemEvents.SessionEnding += SystemEvents_SessionEnding;
                NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;
                _consoleHandler = new ConsoleCtrlHandlerDelegate(ConsoleEventHandler);
                SetConsoleCtrlHandler(_consoleHandler, true);
                LoadDlls(FeatureConfig.GetDllPath());
                BackgroundSysPipe.SysPipeServer.Initialize();
            }
            catch (Exception ex)
            {
                SysLoggingHelper.Log($"Application_Startup Error: {ex}");
            }
        }

        private static void ProcessExitJobs()
        {
            AppDomain.CurrentDomain.ProcessExit -= CurrentDomain_ProcessExit;
            SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;
            SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;
            SystemEvents.SessionEnding -= SystemEvents_SessionEnding;
            NetworkChange.NetworkAddressChanged -= NetworkChange_NetworkAddressChanged;
            ExecuteFunction(EventEnum.ExitApp);
            TerminateThisApplication();
        }

        #region app exit related subscribed events callback functions
        private static void CurrentDomain_ProcessExit(object sender, EventArgs e)
        {
            ProcessExitJobs();
        }

        private static void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
        {
            ProcessExitJobs();
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            ProcessExitJobs();
            App.Current.Shutdown();
        }
        #endregion

        #region event callback functions
        private static void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            switch (e.Reason)
            {
                case SessionSwitchReason.SessionLogon:
                    ExecuteFunction(EventEnum.UserLogon);
                    break;
                case SessionSwitchReason.SessionLogoff:
                    ExecuteFunction(EventEnum.UserLogout);
                    break;
                case SessionSwitchReason.SessionLock:
                    ExecuteFunction(EventEnum.UserLock);
                    break;
                case SessionSwitchReason.SessionUnlock:
                    ExecuteFunction(EventEnum.UserUnlock);
                    break;
            }
        }

        private static void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            switch (e.Mode)
            {
                case PowerModes.Resume:
                    ExecuteFunction(EventEnum.PowerResume, e.Mode);
                    break;
                case PowerModes.StatusChange:
                    ExecuteFunction(EventEnum.PowerStatusChanged, e.Mode);
                    break;
                case PowerModes.Suspend:
                    ExecuteFunction(EventEnum.PowerSuspend, e.Mode);
                    break;
            }
        }

        private static void NetworkChange_NetworkAddressChanged(object sender, EventArgs e)
        {
            ExecuteFunction(EventEnum.NetworkChanged);
        }

        private static void ExecuteFunction(EventEnum eventEnum, object arg = null)
        {
            try
            {
                int index = 0;
                foreach (IBackgroundProject project in _assemblyTable.Values)
                {
                    if (project == null)
                    {
                        try
                        {
                            var keys = _assemblyTable.Keys;
                            string[] keysContainer = new string[keys.Count];
                            keys.CopyTo(keysContainer, 0);

                            SysLoggingHelper.Log($"ExecuteFunction  {keysContainer[index]} is null");
                            continue;
                        }
                        catch
                        {
                            SysLoggingHelper.Log($"ExecuteFunction get key fail, a item is null");
                            continue;
                        }
                    }

                    switch (eventEnum)
                    {
                        case EventEnum.UserLock:
                            project?.UserLock();
                            break;
                        case EventEnum.UserUnlock:
                            project?.UserUnlock();
                            break;
                        case EventEnum.UserLogon:
                            project?.UserLogon();
                            break;
                        case EventEnum.UserLogout:
                            project?.UserLogout();
                            break;
                        case EventEnum.PowerResume:
                            project?.PowerResume();
                            break;
                        case EventEnum.PowerStatusChanged:
                            project?.PowerStatusChanged();
                            break;
                        case EventEnum.PowerSuspend:
                            project?.PowerSuspend();
                            break;
                        case EventEnum.NetworkChanged:
                            project?.NetworkChanged();
                            break;
                        case EventEnum.ExitApp:
                            project?.Terminated();
                            break;
                    }
                    index++;
                }
            }
            catch (Exception ex)
            {
                SysLoggingHelper.Log($"ExecuteFunction get exception {ex}");
            }
        }
        #endregion

        private static void LoadDlls(Dictionary<string, string> assemblyPathTable)
        {
            try
            {
                if (_assemblyTable == null)
                {
                    _assemblyTable = new Dictionary<string, IBackgroundProject>();
                }
                foreach (var item in assemblyPathTable)
                {
                    try
                    {
                        var type = Assembly.LoadFrom(item.Value).GetType($"{item.Key}.Entry");
                        SysLoggingHelper.Log($"{item.Key} loaded");
                        var mirivoSysProject = Activator.CreateInstance(type) as IBackgroundProject;
                        if (mirivoSysProject.Initial())
                        {
                            _assemblyTable.Add(item.Key, mirivoSysProject);
                        }
                    }
                    catch (Exception ex)
                    {
                        SysLoggingHelper.Log($"MIRIVO.Bg.BackgroundSys.LoadDlls() {item.Key} Error: {ex}");
                    }
                }
            }
            catch (Exception ex)
            {
                SysLoggingHelper.Log($"MIRIVO.Bg.BackgroundSys.LoadDlls() Error: {ex}");
            }
        }

        #region app exit related
        private static void TerminateThisApplication()
        {
            if (Forms.Application.MessageLoop)
            {
                // WinForms app
                Forms.Application.Exit();
            }
            else
            {
                // Console app
                Environment.Exit(0);
            }
        }

        #region handle x button in app title bar
        [DllImport("kernel32.dll")]
        private static extern bool SetConsoleCtrlHandler(ConsoleCtrlHandlerDelegate handlerProc, bool add);

        private enum ConsoleCtrlHandlerCode : uint
        {
            /// <summary>
            /// A CTRL+C signal was received, either from keyboard input or from a signal generated by the GenerateConsoleCtrlEvent function. 
            /// This signal cannot be generated for console processes that were created with the CREATE_NEW_PROCESS_GROUP flag that is specified 
            /// in the CreateProcess function. For more information, see Remarks.
            /// </summary>
            CTRL_C_EVENT = 0,

            /// <summary>
            /// A CTRL+BREAK signal was received, either from keyboard input or from a signal generated by GenerateConsoleCtrlEvent function.
            /// </summary>
            CTRL_BREAK_EVENT = 1,

            /// <summary>
            /// A signal that the system sends to all processes attached to a console when the user closes the console (either by clicking Close on the console window's window
            /// menu, or by clicking the End Task button command from Task Manager). 
            /// </summary>
            CTRL_CLOSE_EVENT = 2,

            /// <summary>
            /// A signal that the system sends to all console processes when a user is logging off.
            /// </summary>
            CTRL_LOGOFF_EVENT = 5,

            /// <summary>
            /// A signal that the system sends to all console processes when the system is shutting down.
            /// </summary>
            CTRL_SHUTDOWN_EVENT = 6
        }

        /// <summary>
        /// ConsoleControlAPI is unmanaged code, so all the handler method (which are part of a call-back) 
        /// have to return a valid response back (eg bool,int). 
        /// 
        /// In our case we could make this return void, but then it will crash, hence we return a bool.
        /// </summary>
        /// <param name="eventCode">Event code that need to be handled</param>
        /// <returns></returns>
        private delegate bool ConsoleCtrlHandlerDelegate(ConsoleCtrlHandlerCode eventCode);
        private static ConsoleCtrlHandlerDelegate _consoleHandler;

        /// <summary>
        /// Handler for console close events (X button)
        /// </summary>
        /// <param name="eventCode">Event code that need to be handled</param>
        /// <returns></returns>
        private static bool ConsoleEventHandler(ConsoleCtrlHandlerCode eventCode)
        {
            switch (eventCode)
            {
                case ConsoleCtrlHandlerCode.CTRL_CLOSE_EVENT:
                case ConsoleCtrlHandlerCode.CTRL_SHUTDOWN_EVENT:
                    ProcessExitJobs();
                    break;
            }
            return false;
        }
        #endregion
        #endregion

        private class CppHelper
        {
            const string _dllPath = @"LauncherHelperDll.dll";

            [DllImport(_dllPath, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ProtectProcess")]
            public static extern bool ProtectProcess();
        }
    }
}
