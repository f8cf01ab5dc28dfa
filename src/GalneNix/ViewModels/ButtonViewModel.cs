/*
 * Bindable button state: text, a command and its parameter, and enabled and visible flags, each
 * kept in a backing field and set through SetValue. Both flags start false, so a new instance is
 * hidden and disabled until set.
 */
using System.Windows.Input;
using Foundation.Core.BusinessLayer.Utilities;

namespace GalneNix.ViewModels
{

	public class ButtonViewModel : BaseViewModel
	{

		public string Text
		{	get { return _text; }
			set { SetValue(ref _text, value); }
		}

		public ICommand Command
		{	get { return _command; }
			set { SetValue(ref _command, value); }
		}

		public object CommandParameter
		{	get { return _commandParameter; }
			set { SetValue(ref _commandParameter, value); }
		}

		public bool IsEnabled
		{	get { return _isEnabled; }
			set { SetValue(ref _isEnabled, value); }
		}

		public bool IsVisible
		{
			get { return _isVisible; }
			set { SetValue(ref _isVisible, value); }
		}


		#region Private fields

		private string _text;
		private ICommand _command;
		private object _commandParameter;
		private bool _isEnabled;
		private bool _isVisible;
		
		#endregion Private fields
	}
}
