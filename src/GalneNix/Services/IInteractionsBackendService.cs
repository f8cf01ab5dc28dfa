namespace GalneNix.Services
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Models;

    /// <summary>
    /// Backend calls for chat and call interactions with the hearing care professional.
    /// </summary>
    public interface IInteractionsBackendService
    {
        /// <summary>
        /// Gets interactions from the backend.
        /// </summary>
        /// <returns>
        /// Interactions
        /// </returns>
        Task<Interactions> GetInteractions();

        /// <summary>
        /// Posts a chat interaction message.
        /// </summary>
        /// <param name="message">
        /// The message to be posted
        /// </param>
        /// <returns>
        /// Interactions response wrapped in a task.
        /// </returns>
        Task PostChatInteractionMessage(string message);

        /// <summary>
        /// Posts a call interaction.
        /// </summary>
        /// <returns></returns>
        Task PostCallInteraction();

        /// <summary>
        /// Marks a specific interaction as read.
        /// </summary>
        /// <param name="interactionUri">
        /// The Uri of the interaction.
        /// </param>
        /// <returns></returns>
        Task MarkInteractionAsRead(string interactionUri);

        /// <summary>
        /// Marks given interactions as read and sends the badge count of current interactions to the backend.
        /// </summary>
        /// <param name="interactionUris">
        /// The interaction uris to be marked as read.
        /// </param>
        /// <returns></returns>
        Task MarkAllInteractionsAsReadAndUpdateBadges(IEnumerable<string> interactionUris);
    }
}
