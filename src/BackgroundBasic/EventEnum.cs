namespace MIRIVO.Bg.BackgroundBasic
{
    /// <summary>
    /// The events App forwards to every loaded module.
    /// </summary>
    public enum EventEnum
    {
        UserLock,
        UserUnlock,
        UserLogon,
        UserLogout,
        PowerResume,
        PowerStatusChanged,
        PowerSuspend,
        NetworkChanged,
        ExitApp,
    }
}
