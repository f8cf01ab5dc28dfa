/*
 * Identifiers of service threads, such as Database and PostFitBitData.
 */
namespace GalneNix.Enums
{
    public enum ServiceThreadId
    {
        None,
        Database,
        AccusticCommand,
        PostActiveProgramInfo,
        PostFitBitData
    }
}
