/*
 * Exposes a single parameterless Init call that returns nothing.
 */
namespace GalneNix.Services
{
    public interface IHiActivityIndicatorService
    {
        void Init();
    }
}
