/*
 * Builds ChatData whose ChatMessages is a new list copied from the given history, or an empty list
 * when no history was set or null was passed.
 */
using System.Collections.Generic;
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class ChatDataBuilder
    {
        private IEnumerable<ChatInteraction> _chatHistoryList;

        public ChatData Build()
        {
            var chatMessages = _chatHistoryList ?? new HashSet<ChatInteraction>();

            return new ChatData
            {
                ChatMessages = new List<ChatInteraction>(chatMessages)
            };
        }

        public ChatDataBuilder WithChatHistory(IEnumerable<ChatInteraction> chatHistoryList)
        {
            _chatHistoryList = chatHistoryList;
            return this;
        }
    }
}
