using System.Collections.Generic;
using System;
using Xamarin.Forms;
using GalneNix.Models;

namespace GalneNix.ViewModels
{
    /// <summary>
    /// The view model for the button selection pad.
    /// </summary>
    public class ButtonSelectionPadViewModel : BaseButtonPadView
    {
        /// <summary>
        /// The list for the different selection buttons.
        /// </summary>
        public IList<ButtonSelectionPadItem> Buttons { get; set; }
        
        /// <summary>
        /// A null callback means no shared action runs when a button is pressed.
        /// </summary>
        public ButtonSelectionPadViewModel(Action onAnyButtonPressed = null)
        {
            OnAnyButtonPressed = onAnyButtonPressed;
        }
    }
}
