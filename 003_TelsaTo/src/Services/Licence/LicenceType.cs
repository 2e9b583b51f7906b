/*
 * Licence states with fixed numeric values, running from Trial at 0 to WrongSn at 4.
 */
namespace TelsaTo.Services.Licence
{
    public enum LicenceType
    {
        Trial = 0,
        Ask = 1,
        Full = 2,
        Error = 3,
        WrongSn = 4
    }
}
