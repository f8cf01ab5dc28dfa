/*
 * Turns two caller-supplied actions into the first and second button commands through the base
 * CreateSaveCallCommand. The optional onAnyButtonPressed callback, which defaults to null, is
 * stored in OnAnyButtonPressed before either command is created.
 */
using System.Windows.Input;

namespace GalneNix.ViewModels
{
		public class TwoButtonPadViewModel : BaseButtonPadView
		{
				public ICommand FirstButtonCommand { get; private set; }

				public ICommand SecondButtonCommand { get; private set; }

				public TwoButtonPadViewModel(System.Action firstCommand, System.Action secondCommand, System.Action onAnyButtonPressed = null)
				{
						OnAnyButtonPressed = onAnyButtonPressed;
						FirstButtonCommand = CreateSaveCallCommand(firstCommand);
						SecondButtonCommand = CreateSaveCallCommand(secondCommand);
				}
		}
}
