/*
 * Runs queued deep link actions only when both the UI side and the logic side report
 * ReadyForDeepLinks. The translation service turns each incoming "DeepLinking" message into
 * pending actions. Each message, and each change to UIState or LogicState, re-checks the
 * condition, so a link received before login waits until both states are ready.
 */
using System;
using GalneNix.Messages;
using Autofac;
using Xamarin.Forms;

namespace GalneNix.Services
{
	/// <summary>
	/// service managing deep linking.
	/// </summary>
	public class DeepLinkResolvingService : IDeepLinkResolvingService
	{
		#region private members

		private readonly IDeepLinkToPendingActionsTranslationService _deepLinkTranslaterService;
        private UIState _uiState;
      
        private LogicState _logicState;
        /// <summary>
        /// Static, so this guard is shared by all instances. It blocks re-entry when a running
        /// action sets UIState or LogicState, which would otherwise start running the same pending
        /// list again.
        /// </summary>
        private static bool isLocked;

		#endregion

		#region public methods

		public DeepLinkResolvingService(IDeepLinkToPendingActionsTranslationService deepLinkTranslationService)
		{
			_deepLinkTranslaterService = deepLinkTranslationService;

            // Accepts a DeepLinkMessage from a sender of any type under the "DeepLinking" key.
            MessagingCenter.Subscribe<object, DeepLinkMessage>(this, "DeepLinking", (sender, message) =>
            {
                OnDeepLinkOpenedMessage(message);
            });
		}

        public UIState UIState
        {
            get { return _uiState; }
            set
            {
                _uiState = value;
                ProcessDeepLinkIfNecessary();
            }
        }
            
        public LogicState LogicState
        {
            get { return _logicState; }
            set
            {
                _logicState = value;
                ProcessDeepLinkIfNecessary();
            }
        }

		#endregion
		#region event handlers

		/// <summary>
		/// gets called when app gets deep link uri from system.
		/// </summary>
		/// <param name="message">DeepLinkMessage</param>
		private void OnDeepLinkOpenedMessage(DeepLinkMessage message)
		{
			_deepLinkTranslaterService.TranslateDeepLinkToPendingActions(message.Uri);
			ProcessDeepLinkIfNecessary();
		}

		#endregion

        private void ProcessDeepLinkIfNecessary()
        {
            if (UIState == UIState.ReadyForDeepLinks && LogicState == LogicState.ReadyForDeepLinks && !isLocked)
            {
                isLocked = true;
                foreach (var action in _deepLinkTranslaterService.PendingDeepLinkActions)
                {
                    action();
                }

                _deepLinkTranslaterService.ClearPendingDeepLinkActions();
                isLocked = false;
            }
        }
	}
}
