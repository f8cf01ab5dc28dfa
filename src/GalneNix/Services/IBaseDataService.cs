/*
 * Holds one BaseModel data item, with async initialize and store operations.
 */
using System.Threading.Tasks;
using GalneNix.Models;

namespace GalneNix.Services
{
    public interface IBaseDataService<T> where T : BaseModel
    {
        T DataItem { get; }

        Task Initialize();

        Task StoreDataItemAsync(T dataItem);
    }
}
