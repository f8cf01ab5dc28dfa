/*
 * Converts chat interactions to and from a flat shape that keeps the text, the created and read
 * times as display text, the sender's image address, the direction and a Uri.
 */
using System;
using GalneNix.Models;

namespace GalneNix.Dao
{
	public class InteractionDao
    {
        public string Text { get; set; }

        public string CreatedOnText { get; set; }

        public string ReadOnText { get; set; }

        public string SenderImageUrl { get; set; }

        public bool IsIncoming { get; set; }

        public String Uri { get; set; }

        public ChatInteraction ToModel()
        {
            // Only the avatar address is restored for the sender, so any other sender details come
            // back at their defaults.
            var sender = new Employee
            {
                Avatar = new MediaItem { Uri = SenderImageUrl },
            };
            
			return new ChatInteraction
			{
				Text = Text,
				ReadOnText = ReadOnText,
				CreateDateText = CreatedOnText,
				Sender = sender,
				IsIncoming = IsIncoming,
                Uri = Uri,
            };
        }
		/// <summary>
		/// The model's SenderImageViewUrl is stored as SenderImageUrl, which ToModel later places
		/// in the sender's avatar Uri.
		/// </summary>
		public static InteractionDao FromModel(ChatInteraction model)
		{
			return new InteractionDao { Text = model.Text, ReadOnText = model.ReadOnText, IsIncoming = model.IsIncoming, SenderImageUrl = model.SenderImageViewUrl, CreatedOnText = model.CreateDateText, Uri = model.Uri};
		}
    }
}
