/*
 * Collects the title, text, actions, style and duration of an in-app notification, and Build
 * passes them to ShowNotificationArgs, defaulting the style to Action.
 */
using GalneNix.Models;
using System;

namespace GalneNix.Builder
{
	/// <summary>
	/// Because this is a struct, each With method changes the receiver and returns a copy of it.
	/// Values must therefore be chained, or the returned builder kept; a copy taken earlier does
	/// not see later changes.
	/// </summary>
	public struct ShowNotificationArgsBuilder
	{
		private string _title;
		private string _bodyContent;
		private string _actionText;
		private Action _toExecute;
		private Action _dismissAction;
		private InAppNotificationStyle? _notificationStyle;
		/// <summary>
		/// Stays null unless WithDuration is called, and is passed on as null.
		/// </summary>
		private int? _durationInMs;

		public ShowNotificationArgs Build()
		{
			// Only an unset style falls back to Action; an explicitly set style, including Action
			// itself, is kept.
			if (!_notificationStyle.HasValue)
			{
				_notificationStyle = InAppNotificationStyle.Action;
			}

			return new ShowNotificationArgs(_title, _bodyContent, _actionText, _toExecute, _dismissAction, _notificationStyle.Value, _durationInMs);
		}

		public ShowNotificationArgsBuilder WithTitle(string title)
		{
			_title = title;
			return this;
		}

		public ShowNotificationArgsBuilder WithBodyContent(string bodyContent)
		{
			_bodyContent = bodyContent;
			return this;
		}

		public ShowNotificationArgsBuilder WithActionText(string actionText)
		{
			_actionText = actionText;
			return this;
		}

		public ShowNotificationArgsBuilder WithActionToExecute (Action toExecute)
		{
			_toExecute = toExecute;
			return this;
		}

		public ShowNotificationArgsBuilder WithDismissAction (Action dismissAction)
		{
			_dismissAction = dismissAction;
			return this;
		}

		public ShowNotificationArgsBuilder WithNotificationStyle (InAppNotificationStyle notificationStyle)
		{
			_notificationStyle = notificationStyle;
			return this;
		}

        public ShowNotificationArgsBuilder WithDuration(int durationInMs)
        {
            _durationInMs = durationInMs;
            return this;
        }
	}
}
