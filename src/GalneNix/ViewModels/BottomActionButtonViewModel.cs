/*
 * Drives one bottom button whose command, title and visibility switch with a selector value.
 * Callers register BottomActionButtonArgs per selector through AddSelection, and
 * SetCurrentSelector then looks those args up in CommandForSelector and copies a newly built
 * command, the title and the visibility into the bound properties. Commands come from two
 * CreateCommandForAction overloads: the blocking variant turns IsButtonEnabled off around the
 * action, and the plain one just runs it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using GalneNix.Models;
using Xamarin.Forms;

namespace GalneNix.ViewModels
{
    public class BottomActionButtonViewModel<TActionSelector> : BaseViewModel
    {
        #region members

        /// <summary>
        ///     The text shown on the tile-button.
        /// </summary>
        private string _bottomActionButtonTitle;

        /// <summary>
        ///     Command which is called if the tile-button is pressed.
        /// </summary>
        private ICommand _bottomActionButtonCommand;

        /// <summary>
        ///     Boolean-flag, toggles if the tile-button should be visible or not.
        /// </summary>
        private bool _bottomActionButtonVisible;

        /// <summary>
        ///     Boolean-flag, toggles if button should be clickable when viewWithButton is in busy state.
        /// </summary>
        private bool _isButtonEnabled;

        #endregion

        #region properties

        /// <summary>
        ///     gets or sets BottomActionButtonCommand.
        /// </summary>
        public ICommand BottomActionButtonCommand
        {
            get { return _bottomActionButtonCommand; }
            set
            {
                SetValue(ref _bottomActionButtonCommand, value);
            }
        }

        /// <summary>
        ///     gets or sets BottomActionButtonVisible.
        /// </summary>
        public bool BottomActionButtonVisible
        {
            get { return _bottomActionButtonVisible; }
            set
            {
                SetValue(ref _bottomActionButtonVisible, value);
            }
        }

        /// <summary>
        ///     gets or sets IsButtonEnabled.
        /// </summary>
        public bool IsButtonEnabled
        {
            get { return _isButtonEnabled; }
            set
            {
                SetValue(ref _isButtonEnabled, value);
            }
        }

        public virtual string BottomActionButtonTitle
        {
            get { return _bottomActionButtonTitle; }
            set
            {
                SetValue(ref _bottomActionButtonTitle, value);
            }
        }

        /// <summary>
        /// Registered args keyed by selector; filled only by AddSelection and read only through
        /// GetButtonArgsForSelector.
        /// </summary>
        internal Dictionary<TActionSelector, BottomActionButtonArgs<TActionSelector>> CommandForSelector { get; private set; }

        #endregion

        #region constructors

        public BottomActionButtonViewModel()
        {
            CommandForSelector = new Dictionary<TActionSelector, BottomActionButtonArgs<TActionSelector>>();
        }

        #endregion

        #region methods

        public void AddSelection(TActionSelector selector, BottomActionButtonArgs<TActionSelector> buttonArgs)
        {
            // Assigning through the indexer replaces earlier args for the same selector instead of
            // throwing on a duplicate key.
            CommandForSelector[selector] = buttonArgs;
        }

        public void AddSelection(BottomActionButtonArgs<TActionSelector> buttonArgs)
        {
            // Keys the args by their own Selector, so args built for selector A land under A.
            AddSelection(buttonArgs.Selector, buttonArgs);
        }

        public virtual ICommand GetCommandForSelector(TActionSelector selector)
        {
            // When the selector was never registered, this is the default value of the args type.
            var buttonArgs = GetButtonArgsForSelector(this, selector);
            // A null ButtonAction falls back to the no-op DefaultButtonAction through the Action
            // overload, so IsBlockingWhileExecutingAction is not consulted on that path. A new
            // Command is built on every call.
            return ButtonActionForSelector(buttonArgs) == null ? CreateCommandForAction(DefaultButtonAction) 
                : CreateCommandForAction(buttonArgs);
        }

        private static Action ButtonActionForSelector(BottomActionButtonArgs<TActionSelector> buttonArgs)
        {
            return buttonArgs.ButtonAction;
        }

        private Command CreateCommandForAction(BottomActionButtonArgs<TActionSelector> buttonArgs)
        {
            // Non-blocking args get a command that just runs the action.
            if (buttonArgs.IsBlockingWhileExecutingAction == false)
            {
                return CreateCommandForAction(ButtonActionForSelector(buttonArgs));
            }
            return CreateCommandForAction(
                () =>
                {
                    // The button is disabled only while Invoke runs; once it returns the flag goes
                    // back to true, so a synchronous action taking two seconds keeps the button
                    // disabled for those two seconds.
                    IsButtonEnabled = false;
                    ButtonActionForSelector(buttonArgs).Invoke();
                    IsButtonEnabled = true;
                });
        }

        private static Command CreateCommandForAction(Action actionToBeExecuted)
        {
            // The command parameter is ignored and the action runs with no arguments.
            return new Command((arg1) => actionToBeExecuted());
        }

        /// <summary>
        /// Shared no-op action used when the registered args carry no ButtonAction.
        /// </summary>
        public static readonly Action DefaultButtonAction = () =>
        {
        };

        private BottomActionButtonArgs<TActionSelector> GetButtonArgsForSelector(BottomActionButtonViewModel<TActionSelector> viewModel,
            TActionSelector selector)
        {
            // A missing selector yields the default value rather than the exception the dictionary
            // indexer would throw.
            if (viewModel.CommandForSelector.ContainsKey(selector) == false)
            {
                return default(BottomActionButtonArgs<TActionSelector>);
            }
            var buttonArgs = viewModel.CommandForSelector[selector];
            return buttonArgs;
        }

        public string GetButtonTitleForSelector(TActionSelector selector)
        {
            BottomActionButtonArgs<TActionSelector> args = GetButtonArgsForSelector(this, selector);
            return args.ButtonTitle;
        }

        private bool GetButtonVisibilityForSelector(TActionSelector currentSelector)
        {
            var args = GetButtonArgsForSelector(this, currentSelector);
            return args.ButtonVisibility;
        }

        /// <summary>
        /// Sets command, then title, then visibility, each through its property setter, and all
        /// three come from the same registered args for currentSelector.
        /// </summary>
        public virtual void SetCurrentSelector(TActionSelector currentSelector)
        {
            BottomActionButtonCommand = GetCommandForSelector(currentSelector);
            BottomActionButtonTitle = GetButtonTitleForSelector(currentSelector);

            BottomActionButtonVisible = GetButtonVisibilityForSelector(currentSelector);
        }

        #endregion
    }
}
