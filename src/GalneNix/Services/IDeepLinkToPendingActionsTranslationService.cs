using System;
using System.Collections.Generic;

namespace GalneNix.Services
{
    /// <summary>
    /// Service to store and trigger the execution of received pending deep link actions. This has to happen, i.e. if we need to 
    /// first enter a special context to be able to execute any action we want to.
    /// </summary>
    public interface IDeepLinkToPendingActionsTranslationService
    {
        /// <summary>
        /// Pending actions wait here until the required context exists, and are cleared once run.
        /// </summary>
        IList<Action> PendingDeepLinkActions { get; }

        void TranslateDeepLinkToPendingActions(Uri uri);

        void ClearPendingDeepLinkActions();
    }
}
