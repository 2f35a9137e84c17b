/*
 * Platform identifiers, read by name from the SSID table JSON and compared by name against the Ids
 * of JSON support rules.
 */
namespace MIRIVO.Bg.BackgroundSys.DeviceFeature
{
    /// <summary>
    /// Renaming a member breaks matches against rule Ids, which are compared through ToString.
    /// Changing a number breaks any JSON that stores the value numerically.
    /// </summary>
    public enum Platform
    {
        Debug                   = 0,
        KerbalN18P              = 1,
        KerbalN18E              = 2,
        KerbalN20P              = 3,
        KerbalN20E              = 4,
        Rainer                  = 5,
        Godzilla20C1            = 6,
        StarcraftDiscrete       = 7,
        StarcraftUMA            = 8,
        StarcraftN20P           = 9,
        Wikus                   = 10,
        Baffin                  = 11,
        Firstman                = 12,
        Rainer20C2              = 13,
        Baffin20C2              = 14,
        Lovell20C2              = 15,
        Borman20C2              = 16,
        Irwin20C2               = 17,
        Okinawa20C2             = 18,
        Cernan20C2              = 19,
        /// <summary>
        /// Returned by SsidToPlatform when no SSID entry matches or the table failed to load. It
        /// sits mid-list at 20, which is why every value carries an explicit number rather than
        /// relying on its position.
        /// </summary>
        Unknown                 = 20,
        Gidget21C1              = 21,
        Mel21C1                 = 22,
        Tiberius21C1            = 23,
        Anders21C1              = 24,
        Frozone                 = 25,
        ServiceNotAvaliable     = 26,
        Unico                   = 27,
        MontesRKL               = 28,
        MontesADL               = 29,
        Aldrin                  = 30,
        Dashiell                = 31,
        FrozoneADL              = 32,
        Woodford                = 33,
        Pappy                   = 34,
        Hayden                  = 35,
        Weller                  = 36,
        Bulleit                 = 37,
        Duckhorn                = 38,
        Riesling                = 39,
        Edna                    = 40,
        FrozoneRPL              = 41,
        Sparty                  = 42,
        Goldy                   = 43,
        Nittany                 = 44,
        Bucky                   = 45,
        Wille                   = 46,
        Herbie                  = 47,
    }
}
