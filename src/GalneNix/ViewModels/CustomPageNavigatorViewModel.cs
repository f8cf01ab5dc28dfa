/*
 * Holds the bindable state of a page navigator made of a left arrow, a middle text and a right
 * arrow, where each arrow has an image source, a visibility flag and a command. Every setter goes
 * through SetValue, and nothing in this class fills the values, so whoever creates it must set
 * them.
 */
using System.Windows.Input;
using Telravio.Core.MVVM;

namespace GalneNix.ViewModels
{
	public class CustomPageNavigatorViewModel : BaseViewModel
	{
		private string _leftArrowSource;
		private bool _leftArrowVisibility;
		private ICommand _leftArrowCommand;
		private string _navigationText;
		private string _rightArrowSource;
		private bool _rightArrowVisibility;
		private ICommand _rightArrowCommand;

		public string LeftArrowSource {

			get { return _leftArrowSource; }
            set
            {
                SetValue(ref _leftArrowSource, value);
            }
		}

		public bool LeftArrowVisibility {
			get { return _leftArrowVisibility; }
            set
            {
                SetValue(ref _leftArrowVisibility, value);
            }
		}

		public ICommand LeftArrowCommand {

			get { return _leftArrowCommand; }
            set
            {
                SetValue(ref _leftArrowCommand, value);
            }
		}

		public string NavigationText {
			get { return _navigationText; }
            set
            {
                SetValue(ref _navigationText, value);
            }
		}

		public string RightArrowSource {
			get { return _rightArrowSource; }
            set
            {
                SetValue(ref _rightArrowSource, value);
            }
		}

		public bool RightArrowVisibility {
			get { return _rightArrowVisibility; }
            set
            {
                SetValue(ref _rightArrowVisibility, value);
            }
		}

		/// <summary>
		/// The command is a plain settable value like the others; replacing it goes through
		/// SetValue as well.
		/// </summary>
		public ICommand RightArrowCommand {

			get { return _rightArrowCommand; }
            set
            {
                SetValue(ref _rightArrowCommand, value);
            }

		}


	}
}
