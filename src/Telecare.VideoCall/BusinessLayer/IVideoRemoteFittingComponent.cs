/*
 * Declares the session state of a remote fitting and video call, methods that signal its start,
 * end and banner visibility, and two boolean events.
 */
using System;

namespace Telecare.VideoCall.BusinessLayer
{
	public interface IVideoRemoteFittingComponent
	{
		Guid ConnexxId { get; set; }

		bool IsFittingSessionInProcess { get; set; }

		bool IsVideoCallInProcess { get; set; }

		void ClearSession();

		void RemoteFittingStarted();

		void RemoteFittingEnded();
		void ShowHideFittingBanner(bool isBannerVisible);

		/// <summary>
		/// The shown implementation raises this with true on start and false on end.
		/// </summary>
		event EventHandler<bool> OnRemoteFittingEvent;

		event EventHandler<bool> OnCxxConfirmationRequest;
	}

}
