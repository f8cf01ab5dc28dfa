/*
 * Hosts the onboarding flow as a multi-page container whose child pages are built here and handed,
 * with navigation and the connect widget's code entries, to a view model resolved from the Autofac
 * container. The view model moves through the flow by calling OnChangeCurrentStepTo with an
 * OnboardingStep. That method maps the step to a child page type through a fixed dictionary and
 * makes the first child of that type current. InitViewModel runs after InitializeComponent, so the
 * view model receives Children and CurrentPage as the loaded markup leaves them.
 */
using System;
using GalneNix.Views.Onboarding;
using GalneNix.ViewModels;
using System.Collections.Generic;
using GalneNix.Enums;
using Telravio.Core.Logging;
using System.Linq;
using Autofac;
using Xamarin.Forms;

namespace GalneNix.Views
{
    public partial class OnBoardingPage
    {
        private OnBoardingPageViewModel _viewModel;

        /// <summary>
        /// Two-way bindable index; the view model gets only a copy of its int value during
        /// construction, so later changes here do not reach it.
        /// </summary>
        public static readonly BindableProperty CurrentPageIndexProperty =
            BindableProperty.Create<OnBoardingPage, int>(p=>p.CurrentPageIndex, default (int), BindingMode.TwoWay);
        public int CurrentPageIndex
        {
            get { return (int)GetValue(CurrentPageIndexProperty); }
            set { SetValue(CurrentPageIndexProperty, value); }
        }

        private readonly WelcomeOnBoarding _welcomeOnboardingPage;
        private ConnectOnBoarding _connectOnBoarding;
        private TrainOnBoarding _trainOnBoarding;
        private NewspaperOnBoarding _newspaperOnBoarding;
        private CompleteOnBoarding _completeOnBoarding;
        private BluetoothInstructionsPage _bluetoothInstructionsPage;

        /// <summary>
        /// Maps each step to the child page type shown for it. Pairing maps to PairingProcessPage,
        /// which this class does not create, so that step resolves only if such a page is among
        /// Children.
        /// </summary>
        private readonly Dictionary<OnboardingStep, Type> _childPageTypeForOnboardingStep = 
            new Dictionary<OnboardingStep, Type>
            {
                {OnboardingStep.Welcome, typeof(WelcomeOnBoarding)},
                {OnboardingStep.Connect, typeof(ConnectOnBoarding)},
                {OnboardingStep.Pairing, typeof(PairingProcessPage)},
                {OnboardingStep.Training, typeof(TrainOnBoarding)},
                {OnboardingStep.Lesson, typeof(NewspaperOnBoarding)},
                {OnboardingStep.Complete, typeof(CompleteOnBoarding)},
                {OnboardingStep.BLEInstructions, typeof(BluetoothInstructionsPage)}
        };

        public OnBoardingPage()
        {
            _welcomeOnboardingPage = new WelcomeOnBoarding();
            _connectOnBoarding = new ConnectOnBoarding();
            _trainOnBoarding = new TrainOnBoarding();
            _newspaperOnBoarding = new NewspaperOnBoarding();
            _completeOnBoarding = new CompleteOnBoarding();
            _bluetoothInstructionsPage = new BluetoothInstructionsPage();
            InitializeComponent();

            ApperanceHandle.SetAppearing(this, true);
            InitViewModel();

            // Hides the navigation bar while this page is shown inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private void InitViewModel()
        {
            using (AppContainer.Container.BeginLifetimeScope())
            {
                _viewModel = AppContainer.Container.Resolve<OnBoardingPageViewModel>();
            }

            BindingContext = _viewModel;

            // Children and Navigation are passed as live references, while CurrentPage and
            // CurrentPageIndex are snapshots taken at this moment.
            _viewModel.ChildrenPages = Children;
            _viewModel.CurrentPage = CurrentPage;
            _viewModel.CurrentPageIndex = CurrentPageIndex;
            _viewModel.WelcomeOnboarding = _welcomeOnboardingPage;
            _viewModel.ConnectOnBoarding = _connectOnBoarding;
            _viewModel.TrainOnBoarding = _trainOnBoarding;
            _viewModel.NewspaperOnBoarding = _newspaperOnBoarding;
            _viewModel.CompleteOnBoarding = _completeOnBoarding;
            // Both entries come from the connect page built in the constructor, so they belong to
            // the same page the view model drives.
            _viewModel.LeftCodeEntry = _connectOnBoarding.ConnectHCPWidget.LeftCodeEntry;
            _viewModel.RightCodeEntry = _connectOnBoarding.ConnectHCPWidget.RightCodeEntry;
            _viewModel.WelcomeImage = _welcomeOnboardingPage.WelcomeImage;
            _viewModel.ChangeCurrentStepTo = OnChangeCurrentStepTo;
            _viewModel.Navigation = Navigation;
            _viewModel.BluetoothInstructionsPage = _bluetoothInstructionsPage;

            // Tapping connect-now on either the left or the right code entry runs the same view
            // model command.
            _viewModel.LeftCodeEntry.ConnectNowTapped = _viewModel.ConnectNextCommand;
            _viewModel.RightCodeEntry.ConnectNowTapped = _viewModel.ConnectNextCommand;

            // Init is called last, so every reference assigned above is already set when the view
            // model starts.
            _viewModel.Init();
        }

        /// <summary>
        /// Picks the first child whose exact runtime type matches, so subclasses do not count. For
        /// example, Lesson resolves to NewspaperOnBoarding. An unmapped step or an absent page is
        /// logged and leaves CurrentPage unchanged.
        /// </summary>
        public void OnChangeCurrentStepTo(OnboardingStep nextStep)
        {
            var typeOfPageToStepTo = ResolvePageTypeForOnboardingStep(nextStep);
            if (typeOfPageToStepTo == null)
            {
                Log.Error(string.Format("Step {0} was not mapped to a page", nextStep));
                return;
            }

            var page = Children.FirstOrDefault(p => p.GetType() == typeOfPageToStepTo);
            if (page == null)
            {
                Log.Error(string.Format("Requested page {0} seems not to be inserted into children", typeOfPageToStepTo));
                return;
            }

            CurrentPage = page;
        }

        /// <summary>
        /// Returns null for an unmapped step instead of letting the dictionary indexer throw, so
        /// the caller can log and return.
        /// </summary>
        private Type ResolvePageTypeForOnboardingStep(OnboardingStep stepToBeResolved)
        {
            if (!_childPageTypeForOnboardingStep.ContainsKey(stepToBeResolved))
            {
                return null;
            }
            return _childPageTypeForOnboardingStep[stepToBeResolved];
        }
    }
}
