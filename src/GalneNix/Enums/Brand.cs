/*
 * Brands the app can run as, with None as the zero default.
 */
namespace GalneNix.Enums
{
    public enum Brand
    {
        None,

        SIEMENS,

        WHITELABEL
    }
}
