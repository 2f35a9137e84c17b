namespace MIRIVO.Bg.BackgroundBasic
{
    /// <summary>
    /// The contract of a feature module: App.LoadDlls creates "&lt;module name&gt;.Entry" from the
    /// module's DLL and keeps it when Initial() returns true, and App.ExecuteFunction then calls
    /// it for every session, power and network event and on exit.
    /// </summary>
    public interface IBackgroundProject
    {
        bool Initial();
        void UserLock();
        void UserUnlock();
        void UserLogon();
        void UserLogout();
        void PowerResume();
        void PowerStatusChanged();
        void PowerSuspend();
        void NetworkChanged();
        void Terminated();
    }
}
