/*
 * Optional device features, used as keys by the JSON support rules and the module DLL table.
 */
namespace MIRIVO.Bg.BackgroundSys.DeviceFeature
{
    public enum FeatureName
    {
        PartialDisplay          = 0,
        Magnifier               = 1,
        SmartCamera             = 2,
        DisplayControl          = 3,
    }
}
