/*
 * Supplies the backend base URL as a string through a method.
 */
namespace GalneNix.Services
{
    public interface IBaseUrlService
    {
        string BaseUrl();
    }
}
