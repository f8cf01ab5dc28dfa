/*
 * Wraps button actions into Xamarin.Forms commands that run the given action, skipped when null,
 * and then invoke the shared OnAnyButtonPressed callback, which only subclasses can assign.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace GalneNix.ViewModels
{
	public abstract class BaseButtonPadView
	{
		protected ICommand CreateSaveCallCommand(Action command)
		{
			return new Command(() =>{
				if (command != null) {
					command ();
				}
				HandleOnAnyButtonPressed();
			});
		}

		public Action OnAnyButtonPressed {
			get;
			protected set;
		}

		protected void HandleOnAnyButtonPressed()
		{
			if (OnAnyButtonPressed == null) {
				return;
			}
			OnAnyButtonPressed ();
		}
	}
}
