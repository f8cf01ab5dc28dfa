/*
 * Holds the state of a remote fitting session and video call and passes notifications on as
 * boolean events. ClearSession sets the ID to Guid.Empty and both flags to false, and the
 * constructor calls it. Each notify method raises its event only when a handler is attached.
 */
using System;

namespace Telecare.VideoCall.BusinessLayer
{
	public class VideoRemoteFittingComponent: IVideoRemoteFittingComponent
	{
		public Guid ConnexxId { get; set; }

		public bool IsFittingSessionInProcess { get; set; }

		public bool IsVideoCallInProcess { get; set; }

		public event EventHandler<bool> OnRemoteFittingEvent;
		public event EventHandler<bool> OnCxxConfirmationRequest;

		public VideoRemoteFittingComponent()
		{
			ClearSession();
		}

		public void ClearSession()
		{
			ConnexxId = Guid.Empty;

			IsFittingSessionInProcess = false;
			IsVideoCallInProcess = false;
		}


		public void RemoteFittingStarted()
		{
			// Passes true for a start; RemoteFittingEnded raises the same event with false.
			if (OnRemoteFittingEvent != null)
				OnRemoteFittingEvent(this, true);
		}

		public void RemoteFittingEnded()
		{
			if (OnRemoteFittingEvent != null)
				OnRemoteFittingEvent(this, false);
		}

		public void ShowHideFittingBanner(bool isBannerVisible)
		{
			if (OnCxxConfirmationRequest != null)
				OnCxxConfirmationRequest(this, isBannerVisible);
		}
    }

}
