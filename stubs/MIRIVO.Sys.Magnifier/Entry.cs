// Stand-in for the real Magnifier module, a separate product that cannot be had here. It only logs
// each call, so that a run of BackgroundSys shows which events reached the module.
using MIRIVO.Bg.BackgroundBasic;
using MIRIVO.Cross.Logging;

namespace MIRIVO.Sys.Magnifier
{
    public class Entry : IBackgroundProject
    {
        const string _moduleName = "MIRIVO.Sys.Magnifier";

        public bool Initial()
        {
            SysLoggingHelper.Log($"{_moduleName} Initial");
            return true;
        }

        public void UserLock() => SysLoggingHelper.Log($"{_moduleName} UserLock");
        public void UserUnlock() => SysLoggingHelper.Log($"{_moduleName} UserUnlock");
        public void UserLogon() => SysLoggingHelper.Log($"{_moduleName} UserLogon");
        public void UserLogout() => SysLoggingHelper.Log($"{_moduleName} UserLogout");
        public void PowerResume() => SysLoggingHelper.Log($"{_moduleName} PowerResume");
        public void PowerStatusChanged() => SysLoggingHelper.Log($"{_moduleName} PowerStatusChanged");
        public void PowerSuspend() => SysLoggingHelper.Log($"{_moduleName} PowerSuspend");
        public void NetworkChanged() => SysLoggingHelper.Log($"{_moduleName} NetworkChanged");
        public void Terminated() => SysLoggingHelper.Log($"{_moduleName} Terminated");
    }
}
