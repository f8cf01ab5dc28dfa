/*
 * Fluent builder for a ChatInteraction holding the message text, its direction and a creation date
 * that Build turns into display text.
 */
using System;
using Telravio.Core.Utils;
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class ChatInteractionBuilder
    {
        private string _messageText;
        private bool _isIncoming;
        /// <summary>
        /// Stays DateTime.MinValue when WithCreatedDate is never called, and that value is then
        /// what gets formatted.
        /// </summary>
        private DateTime _createdDate;

        public ChatInteraction Build()
        {
            // The date is kept only as the text DateUtils.ConvertToUSDateTime returns; the
            // DateTime itself is not stored on the interaction.
            return new ChatInteraction
            {
                Text = _messageText,
                IsIncoming = _isIncoming,
                CreateDateText = DateUtils.ConvertToUSDateTime(_createdDate)
            };
        }

        public ChatInteractionBuilder WithText(string messageText)
        {
            _messageText = messageText;
            return this;
        }

        public ChatInteractionBuilder WithIsIncoming(bool isIncoming)
        {
            _isIncoming = isIncoming;
            return this;
        }

        public ChatInteractionBuilder WithCreatedDate(DateTime createdDate)
        {
            _createdDate = createdDate;
            return this;
        }
    }
}
