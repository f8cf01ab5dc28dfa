/*
 * Local storage for Interactions in the file interactions3.json, built on AbstractDataService.
 * SendUpdatedMessage has an empty body, so this class adds no update notification.
 */
using GalneNix.Models;

namespace GalneNix.Services
{
    public class InteractionLocalDataService : AbstractDataService<Interactions>, IInteractionLocalDataService
    {
        public InteractionLocalDataService(ILocalDataStorageService localDataStorageService)
            : base(localDataStorageService)
        {
        }

        protected override void SendUpdatedMessage()
        {
        }

        protected override LocalStorageFileName LocalStorageFileName { get => (LocalStorageFileName)"interactions3.json"; }
    }
}
