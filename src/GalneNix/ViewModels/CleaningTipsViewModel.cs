using System;
using GalneNix.Models;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using GalneNix.Widgets;
using GalneNix.Services;
using GalneNix.Resources;
using Telravio.Core.Navigation;
using GalneNix.Builder;
using GalneNix.Models.UserTacking;

namespace GalneNix.ViewModels
{
    ///<summary>
    /// ViewModel of a page, which will allow the user to go through several 
    /// cleaning tips.
    /// </summary>
    public class CleaningTipsViewModel : ViewWithTitleViewModel, INavigateable
    {
        #region members

        /// <summary>
        /// List of cleaning tips.
        /// </summary>
        private List<CleaningTipWidgetViewModel> _list;

        /// <summary>
        /// Amount of modules available.
        /// </summary>
        private int _displayModuleCount;

        private readonly ILocalizationService _localizationService;
        private readonly IUserTrackingAndFilteringService _userTrackingService;

        #endregion

        #region properties

        /// <summary>
        /// Reference to cleaning tips scroll view widget
        /// </summary>
        public PagingScrollView PagingScrollView { get; set; }

        /// <summary>
        /// Reference to the pager indicator
        /// </summary>
        public PagerIndicatorDots PagerIndicator { get; set; }

        /// <summary>
        /// Reference to the left button
        /// </summary>
        public CustomImageButton ButtonLeft { get; set; }

        /// <summary>
        /// Reference to the right button
        /// </summary>
        public CustomImageButton ButtonRight { get; set; }

        /// <summary>
        /// Reference to the number label
        /// </summary>
        public Label TipNumber { get; set; }

        /// <summary>
        /// Reference to the title label
        /// </summary>
        public Label TipTitle { get; set; }

        /// <summary>
        /// Reference to the image of the cleaning tip.
        /// </summary>
        public TintImage TitleImage { get; set; }

        /// <summary>
        /// Command of the left button.
        /// </summary>
        public System.Windows.Input.ICommand ButtonLeftCommand { get; protected set; }
        /// <summary>
        /// Command of the right button.
        /// </summary>
        public System.Windows.Input.ICommand ButtonRightCommand { get; protected set; }

        #endregion

        #region constructors

        /// <summary>
        /// The widget references (PagingScrollView, PagerIndicator, buttons, labels, image) are not
        /// set here; they must be assigned before Init runs, since Init and the commands use them
        /// without null checks.
        /// </summary>
        public CleaningTipsViewModel(ILocalizationService localizationService, IUserTrackingAndFilteringService userTrackingService)
        {
            _localizationService = localizationService;
            _userTrackingService = userTrackingService;
            ButtonLeftCommand = new Command((s) =>
            {
                PagingScrollView.ToLeft();
            });

            ButtonRightCommand = new Command((s) =>
            {
                PagingScrollView.ToRight();
            });

            Title = AppResources.CaptionCleaningTips;
        }

        /// <summary>
        /// Order matters: InitPagingScrollView fills _list and _displayModuleCount, which the
        /// initial UpdateUI call reads.
        /// </summary>
        public override void Init()
        {
            base.Init();

            // With five tips, the first UpdateUI call passes first = true, last = false and index
            // 0, so only the right arrow is visible.
            InitPagingScrollView();

            // Initial visibility state of buttons
            UpdateUI(true, _displayModuleCount <= 1, 0);
        }

        #endregion

        #region methods

        private void InitPagingScrollView()
        {
            PagingScrollView.ItemTemplate = new DataTemplate(typeof(CleaningTipWidget));
            _list = new List<CleaningTipWidgetViewModel>
            {
                  new CleaningTipWidgetViewModel { Title = AppResources.CleaningTipsTitle1, Text = AppResources.CleaningTipsText1}
                , new CleaningTipWidgetViewModel { Title = AppResources.CleaningTipsTitle2, Text = AppResources.CleaningTipsText2}
                , new CleaningTipWidgetViewModel { Title = AppResources.CleaningTipsTitle3, Text = AppResources.CleaningTipsText3}
                , new CleaningTipWidgetViewModel { Title = AppResources.CleaningTipsTitle4, Text = AppResources.CleaningTipsText4}
                , new CleaningTipWidgetViewModel { Title = AppResources.CleaningTipsTitle5, Text = AppResources.CleaningTipsText5}
            };

            PagingScrollView.ItemsSource = _list;

            // The count comes from the list itself, so adding or removing a tip keeps "last" and
            // the arrow visibility correct without other changes.
            _displayModuleCount = _list.Count();

            // Setup the pagination
            PagerIndicator.DotSize = 5;
            PagerIndicator.DotColor = Color.Black;
            PagerIndicator.ItemsSource = _list;
            
            // The indicator takes its binding context from the scroll view so it can follow the
            // scroll view's state.
            PagerIndicator.BindingContext = PagingScrollView;
            // Each page change drives the arrows, number label, image and title from the event's
            // First, Last and Index values.
            PagingScrollView.IndexChanged += (sender, indexChangedArgs) => UpdateUI(indexChangedArgs.First, indexChangedArgs.Last, indexChangedArgs.Index);
        }

        /// <summary>
        /// Update the UI depending on the index.
        /// </summary>
        /// <param name="first">Is first element.</param>
        /// <param name="last">Is last element.</param>
        /// <param name="index">The index of the view model element.</param>
        private void UpdateUI(bool first, bool last, int index)
        {
            // buttons
            ButtonLeft.IsVisible = !first;
            ButtonRight.IsVisible = !last;

            // number
            TipNumber.Text = string.Format(AppResources.TextCleaningTipsOf, index + 1);

            // image
            var titleName = "ic_cleaning_tips_{0}.png";

            // The image name is built from the one-based position, so index 0 gives
            // "ic_cleaning_tips_1.png"; an image must exist for every tip.
            titleName = titleName.Replace("{0}", (index + 1).ToString());
            TitleImage.Source = titleName;

            // The guard covers calls made before the list exists; the labels and image above are
            // still updated.
            if (_list != null)
            {
                // title
                TipTitle.Text = _list[index].Title;

                // pager
                PagerIndicator.SelectedItem = _list[index];
            }
        }

        #endregion

        #region INavigateable implementation

        /// <summary>
        ///     Do the screen tracking of the page.
        /// </summary>
        /// <param name="arg"></param>
        public void NavigatedTo(BaseNavigationArgs arg)
        {
            TrackEnteredView();
        }

        /// <summary>
        /// OnceForAction is passed to the tracking service, so repeat visits should not record the
        /// page opening again.
        /// </summary>
        private void TrackEnteredView()
        {
            var trackableAction = new TrackableActionBuilder()
                .WithId(CleaningTipsEntered.EnteredId)
                .WithTrackOnce(TrackOnceType.OnceForAction)
                .Build();

            _userTrackingService.Track(trackableAction);
        }

        public void NavigateFrom(BaseNavigationArgs arg)
        {
        }
        #endregion
    }
}
