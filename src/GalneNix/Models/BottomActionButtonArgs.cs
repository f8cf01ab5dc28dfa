/*
 * Struct describing a bottom action button: a generic selector, title, action, visibility and
 * whether the button blocks while its action runs. Only Selector can be set from outside; the
 * constructor fills the rest, and it chains to this() so every auto-property is initialised before
 * assignment.
 */
using System;

namespace GalneNix.Models
{
	public struct BottomActionButtonArgs<TSelector>
	{
		public TSelector Selector { get; set; }
		public string ButtonTitle { get; private set; }
		public Action ButtonAction { get; private set; }
		public bool ButtonVisibility { get; private set; }
		public bool IsBlockingWhileExecutingAction { get; private set; }

		public BottomActionButtonArgs(TSelector selector, string buttonTitle, Action buttonAction, bool isVisible, bool isBlockingWhileExecutingAction) : this()
		{
			Selector = selector;
			ButtonTitle = buttonTitle;
			ButtonAction = buttonAction;
			ButtonVisibility = isVisible;
			IsBlockingWhileExecutingAction = isBlockingWhileExecutingAction;
		}
	}
}
