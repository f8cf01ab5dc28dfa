/*
 * Chat storage: refreshes interactions, sends a message, returns stored interactions, and declares
 * an event for interaction updates.
 */
using System;
using System.Threading.Tasks;
using GalneNix.Models;
using System.Collections.Generic;

namespace GalneNix.Repositories
{
    public interface IChatRepository
    {
        Task UpdateInteractionsAsync();

        Task SendChatMessage(string messageContent);

        event EventHandler<InteractionEventArgs> InteractionUpdated;

        Task<IEnumerable<ChatInteraction>> GetStoredInteractions();
    }
}
