/*
 * Contract for objects with a settable name and a separate rename method.
 */
namespace GalneNix.Device.Models
{
    public interface INameable
    {
        string Name { get; set; }
        void UpdateName(string updatedName);
    }
}
