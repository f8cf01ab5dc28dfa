/*
 * A list cell that carries one chat message and its display data as bindable properties: the
 * message object, its body text, whether it is incoming, and the sender's image URL. A cell
 * template can bind to these. The constructor builds no view in code.
 */
using GalneNix.Models;

using Xamarin.Forms;

namespace GalneNix.Widgets
{
	public class MessageViewCell : ViewCell
	{
		/// <summary>
		/// The default ChatInteraction is created once for the property, so every cell that has no
		/// bound message shares that same instance.
		/// </summary>
		public static readonly BindableProperty MessageProperty = BindableProperty.Create<MessageViewCell, ChatInteraction>(
			p => p.Message,
			new ChatInteraction(),
			BindingMode.OneWay);

		public static readonly BindableProperty BodyProperty = BindableProperty.Create("Body", typeof(string), typeof(MessageViewCell), "");

		public static readonly BindableProperty IsIncomingProperty = BindableProperty.Create("IsIncoming", typeof(bool), typeof(MessageViewCell), false);
		
		public static readonly BindableProperty SenderImageViewUrlProperty = BindableProperty.Create("SenderImageViewUrl", typeof(string), typeof(MessageViewCell), "");

		public MessageViewCell()
		{
		}

		public ChatInteraction Message
		{
			get { return (ChatInteraction)GetValue(MessageProperty); }
			set { SetValue(MessageProperty, value); }
		}

		public string Body
		{
			get { return (string)GetValue(BodyProperty); }
			set { SetValue(BodyProperty, value); }
		}

		public bool IsIncoming
		{
			get { return (bool)GetValue(IsIncomingProperty); }
			set { SetValue(IsIncomingProperty, value); }
		}

		public string SenderImageViewUrl
		{
			get { return (string)GetValue(SenderImageViewUrlProperty); }
			set { SetValue(SenderImageViewUrlProperty, value); }
		}
	}
}
