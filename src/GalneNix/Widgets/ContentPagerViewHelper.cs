/*
 * Builds Xamarin.Forms views for lesson content inside a StackLayout the caller passes in. It
 * picks text, image, video or pager rendering from each item's type, and styles much of it by the
 * module type given at construction. AddItem is the entry point: it adds an optional heading, then
 * dispatches on type. Text items that carry media call back into AddItem with the media's type and
 * no heading. Pager items are merged and sorted into view models, shown in a PagingScrollView, and
 * given a navigation bar whose arrows, Done button and title follow the pager's IndexChanged
 * delegate. The Done button runs the callback passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telravio.Core.Logging;
using GalneNix.Messages;
using GalneNix.Models;
using GalneNix.Resources;
using GalneNix.ViewModels;
using Xamarin.Forms;

namespace GalneNix.Widgets
{
    public class ContentPagerViewHelper
    {
        /// <summary>
        /// Prefitting versus any other value switches text style, image margins and aspect, pager
        /// layout, title format and whether the Done button can appear.
        /// </summary>
        private ModuleType _moduleType;
        /// <summary>
        /// Invoked by the Done button on the last prefitting page; may be null, in which case the
        /// button only disables itself.
        /// </summary>
        private Action _rateLessonAndNavigateBackTask;

        public ContentPagerViewHelper(ModuleType type, Action rateAndNavigateBackTask)
        {
            _moduleType = type;
            _rateLessonAndNavigateBackTask = rateAndNavigateBackTask;
        }

        /// <summary>
        /// Adds the view on the main thread and completes once it has been added.
        /// </summary>
        public async Task AddItemView(StackLayout parentLayout, View item)
        {
            // The other add paths touch Children on whatever thread calls them, whereas this one
            // marshals the add to the main thread and awaits it.
            await Xamarin.Forms.Device.InvokeOnMainThreadAsync(() => parentLayout.Children.Add(item));
        }

        /// <summary>
        /// Shorthand for adding an item with its heading shown.
        /// </summary>
        public async Task AddItem(StackLayout parentLayout, Content item)
        {           
            await AddItem(parentLayout, item, true);
        }

        /// <summary>
        /// Does nothing when the layout or its Children is null. The heading goes in first, so it
        /// sits above the item's own view. Only text is awaited, because it may recurse for its
        /// media; video, image and pager additions are synchronous. Any type without a case here
        /// gets only the heading.
        /// </summary>
        public async Task AddItem(StackLayout parentLayout, Content item, bool showHeading)
        {           
            if (parentLayout == null || parentLayout.Children == null)
            {
                return;
            }

            AddHeader(parentLayout, item, showHeading);

            switch (item.Type)
            {
                case ContentType.Text:
                    await AddText(parentLayout, item);
                    break;
                case ContentType.Video:
                    AddVideo(parentLayout, item);
                    break;
                case ContentType.Image:
                    AddImage(parentLayout, item);
                    break;
                case ContentType.Pager:
                    // A Pager-typed item that is not a PagerContent instance is skipped without
                    // error.
                    var content = item as PagerContent;
                    if (content != null)
                    {
                        // Exceptions from building the pager are logged and swallowed, so a pager
                        // that cannot be built does not fail the whole AddItem call.
                        try
                        {
                            AddPager(parentLayout, content);
                        }
                        catch (Exception e) {
                            Log.Exception(e);
                        }
                    }
                    break;
            }
        }

        private void AddHeader(StackLayout parentLayout, Content item, bool showHeading)
        {
            if (showHeading && !string.IsNullOrEmpty(item.Heading))
            {
                Label labelHeader = new Label
                {
                    Style = (Style)App.Instance.Resources["StyleLabelLargeCentered"],
                    Text = item.Heading,
                    Margin = new Thickness(8, 8, 8, 8)
                };

                parentLayout.Children.Add(labelHeader);
            }
        }

        /// <summary>
        /// Adds any attached media first, then the heading for prefitting modules, then the HTML
        /// text, so a prefitting text page reads media, heading, body. StartAndExpand keeps the
        /// block at the top of the parent.
        /// </summary>
        private async Task AddText(StackLayout parentLayout, Content item)
        {
            parentLayout.VerticalOptions = LayoutOptions.StartAndExpand;
            HtmlLabel htmlLabel = new HtmlLabel
            {
                Style = GetTextStyle(),
                Text = item.Text,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(15,5,15,0),
            };

            if (item.MediaItem != null)
            {
                // Rewrites the item's own Type in place so the recursive AddItem dispatches to the
                // image or video path. The Content object stays changed, so adding the same
                // instance again renders it as media only. Any media type other than Image is
                // routed to video, where AddVideo then adds nothing unless it really is Video.
                item.Type = item.MediaItem.Type == MediaType.Image
                    ? ContentType.Image
                    : ContentType.Video;
                
                // showHeading is false so the recursion does not add the heading again.
                await AddItem(parentLayout,item,false);
            }

            // Show headers for prefitting pages only
            if (_moduleType.Equals(ModuleType.Prefitting))
            {
                // Forced true regardless of the caller's showHeading; AddHeader still skips an
                // empty heading.
                AddHeader(parentLayout,item,true);
            }

            parentLayout.Children.Add(htmlLabel);
        }

        private Style GetTextStyle()
        {
            return _moduleType.Equals(ModuleType.Prefitting)
                ? (Style) App.Instance.Resources["StyleLabelPrefittingCenteredBlock"]
                : (Style) App.Instance.Resources["StyleLabelSmallCenteredBlock"];
        }

        /// <summary>
        /// Adds nothing unless the media item is a video with a non-empty URL. A missing Id becomes
        /// 0.
        /// </summary>
        private void AddVideo(StackLayout parentLayout, Content item)
        {
            if (item.MediaItem != null && item.MediaItem.Type == MediaType.Video && !String.IsNullOrEmpty(item.MediaItem.Url))
            {
                var videoId = item.MediaItem.Id ?? 0;
                var videoTitle = item.Heading;

                // The initial size comes from the layout's current width. A 400-wide layout gives
                // 368 wide (400 − 32) and 225 high (400 × 0.5625, the 9/16 ratio). Before the
                // first layout pass Width is negative, so both values fall back to the 100 floor.
                var videoView = new LessonVideoView(item.MediaItem.Url)
                {
                    WidthRequest = Math.Max(100, parentLayout.Width - 32),
                    HeightRequest = Math.Max(100, parentLayout.Width * 0.5625),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    VideoId = videoId,
                    VideoTitle = videoTitle
                };

                parentLayout.Children.Add(videoView);

                // Recomputes the size with the same 32 margin and 16:9 ratio once the view reports
                // a size.
                videoView.SizeChanged += ParentLayoutOnSizeChanged(parentLayout, videoView, 32, 16.0 / 9.0);

                // Each watched report is published through MessagingCenter under "VideoTracking"
                // with the parent layout as sender, so subscribers must match that sender type and
                // message name.
                videoView.WhenVideoWatched = (video) =>
                {
                    MessagingCenter.Send(parentLayout, "VideoTracking", video);
                };
            }
        }

        /// <summary>
        /// Builds a handler that sizes the given view from the layout's width each time it fires.
        /// </summary>
        private EventHandler ParentLayoutOnSizeChanged(StackLayout layout, View view, int margin, double ratio)
        {
            return (sender, args) =>
            {
                FillWidthWithRatio(view, layout, 100, margin, ratio);
                view.SizeChanged -= ParentLayoutOnSizeChanged(layout, view, margin, ratio);
            };
        }

        /// <summary>
        /// Adds nothing unless the media item is an image with a non-empty URL; the URL string
        /// becomes the image source.
        /// </summary>
        private void AddImage(StackLayout parentLayout, Content item)
        {
            if (item.MediaItem != null && item.MediaItem.Type == MediaType.Image && !String.IsNullOrEmpty(item.MediaItem.Url))
            {
                Image img = new Image
                {
                    Source = item.MediaItem.Url,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Aspect = GetImageAspect(),
                    Margin = GetImageMargins()
                };
                
                parentLayout.Children.Add(img);
            }
        }

        /// <summary>
        /// Prefitting images run edge to edge; others get a 16 inset on every side.
        /// </summary>
        private Thickness GetImageMargins()
        {
            switch (_moduleType)
            {
                case ModuleType.Prefitting:
                    return new Thickness(0, 0, 0, 0);
                default:
                    return new Thickness(16, 16, 16, 16);
            }
        }

        /// <summary>
        /// Prefitting images fill and crop to their bounds; others fit whole inside them and may
        /// leave empty bands.
        /// </summary>
        private Aspect GetImageAspect()
        {
            switch (_moduleType)
            {
                case ModuleType.Prefitting:
                    return Aspect.AspectFill;
                default:
                    return Aspect.AspectFit;
            }
        }

        /// <summary>
        /// Text and media children are merged into one sorted list, then a PagingScrollView is
        /// built over them. The pager must go through PagerGroupSections before IndexChanged is
        /// raised below, because that step subscribes the navigation bar's handler.
        /// </summary>
        public void AddPager(StackLayout parentLayout, PagerContent pagerContent)
        {
            List<ContentViewModel> pagerItems =
                ContentViewModelsFromContentList(pagerContent.PagerItem.TextContents, pagerContent.PagerItem.MediaContents);
            // An empty pager adds nothing at all, not even its navigation bar.
            if (pagerItems == null || pagerItems.Count == 0) { return; }

            if (pagerContent.PagerItem != null)
            {
                // ItemTemplate comes before ItemsSource in this initializer because setting
                // ItemsSource immediately builds the pages from the template.
                var pager = new PagingScrollView()
                {
                    ItemTemplate = new DataTemplate(typeof(ContentPagerView)),
                    ItemsSource = pagerItems,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var verticalScrollView = new ScrollView
                {
                    Content = pager
                };
                
                // Scrolls the outer vertical scroll view back to the top and keeps its horizontal
                // offset. PagingScrollView calls this after a page change settles.
                pager.ScrollToTop = () => {
                    verticalScrollView.ScrollToAsync(verticalScrollView.ScrollX, 0, true);
                };

                parentLayout.Children.Add(PagerGroupSections(pager, verticalScrollView));

                // Raised once by hand so the arrows, Done button and title are right before any
                // navigation. With a single item, First and Last are both true: both arrows hide
                // and, for prefitting, Done shows.
                if (pager.IndexChanged != null)
                {
                    pager.IndexChanged(pager, new IndexChangedArgs
                    {
                        First = pager.SelectedIndex == 0,
                        Last = pager.SelectedIndex >= pager.ItemsSource.Count - 1,
                        Index = 0
                    });
                }
            }
        }

        /// <summary>
        /// Prefitting puts the pager inside the vertical scroll view, with the navigation bar
        /// directly below it and no spacing. Other modules get a separator, then the navigation
        /// bar, then the pager itself, and the vertical scroll view is not added to the tree.
        /// </summary>
        private StackLayout PagerGroupSections(PagingScrollView pagerContents, ScrollView verticalScrollView)
        {
            var layout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };

            if (_moduleType.Equals(ModuleType.Prefitting))
            {
                layout.Children.Add(verticalScrollView);
                layout.Spacing = 0;
                layout.Children.Add(PagerControlsLayout(pagerContents));
            }
            else
            {
                layout.Children.Add(new StackLayout {Style = (Style) App.Instance.Resources["StyleSeparator"]});
                layout.Children.Add(PagerControlsLayout(pagerContents));
                layout.Children.Add(pagerContents);
            }

            return layout;
        }

        
        /// <summary>
        /// Null arrays and null lists are skipped, so a missing text or media list just contributes
        /// nothing; the result is never null. The merged list is sorted with Content's default
        /// comparison, which sets page order across both sources, and any exception from it reaches
        /// the catch in AddItem. Every page gets ShowHeading false; outside prefitting, the
        /// navigation bar's title shows the heading instead.
        /// </summary>
        private List<ContentViewModel> ContentViewModelsFromContentList(params List<Content>[] contentLists)
        {   
            var pagerItems = new List<ContentViewModel>();

            // Combine all children into one list
            if (contentLists != null)
            {
                var children = new List<Content>();
                foreach (var contentList in contentLists)
                {
                    if (contentList != null)
                    {
                        children.AddRange(contentList);
                    }
                }

                // Order new list with children
                children.Sort();
                foreach (var child in children)
                {
                    pagerItems.Add(new ContentViewModel
                    {
                        ContentItem = child,
                        ShowHeading = false,
                        IsPrefittingContent = _moduleType.Equals(ModuleType.Prefitting)
                    });
                }
            }
            return pagerItems;
        }

        /// <summary>
        /// Builds the title label and the three button slots, and subscribes to the pager's
        /// IndexChanged to keep them in step. For prefitting, the bar is made white, pinned to the
        /// bottom and wrapped in a shadowed Frame; other modules get the bare grid.
        /// </summary>
        private Layout PagerControlsLayout(PagingScrollView pager)
        {
            var headerLabel = new Label
            {
                Style = (Style) App.Instance.Resources["StyleLabelMediumCenteredBold"],
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            
            var leftButtonLayout = CreateLeftButtonLayout(pager);
            var rightButtonLayout = CreateRightButtonLayout(pager);
            var finishButtonLayout = CreateFinishButtonLayout();

            pager.IndexChanged += (sender, indexChangedArgs) =>
                {
                    int index = indexChangedArgs.Index;
                    // Right arrow and Done share a grid cell. Right shows only when not Last, and
                    // Done only when Last in prefitting, so at most one of them is visible at a
                    // time.
                    leftButtonLayout.IsVisible = !indexChangedArgs.First;
                    rightButtonLayout.IsVisible = !indexChangedArgs.Last;
                    finishButtonLayout.IsVisible = _moduleType.Equals(ModuleType.Prefitting) && indexChangedArgs.Last;

                    ContentViewModel content = null;
                    // An index at or past the end of the list leaves the title unchanged.
                    if (pager.ItemsSource != null && index < pager.ItemsSource.Count)
                    {
                        content = pager.ItemsSource[index] as ContentViewModel;
                    }

                    if (content != null)
                    {
                        // Prefitting shows progress from a one-based index: index 2 of 5 items
                        // formats with 3 and 5. Other modules show the page's own heading.
                        headerLabel.Text = _moduleType.Equals(ModuleType.Prefitting)
                            ? string.Format(AppResources.PrefittingSurveyProgress, index + 1, pager.ItemsSource.Count)
                            : content.ContentItem.Heading;
                    }
            };

            var buttonGrid = CreateButtonGrid(leftButtonLayout, headerLabel, rightButtonLayout, finishButtonLayout);
            
            if (_moduleType.Equals(ModuleType.Prefitting))
            {
                buttonGrid.BackgroundColor = Color.White;
                buttonGrid.VerticalOptions = LayoutOptions.EndAndExpand;

                var buttonGridFrame = new Frame();
                buttonGridFrame.Content = buttonGrid;
                buttonGridFrame.HasShadow = true;
                buttonGridFrame.Padding = new Thickness(0, 0, 0, 0);
                buttonGridFrame.VerticalOptions = LayoutOptions.EndAndExpand;

                return buttonGridFrame;
            }
            
            return buttonGrid;
        }
        
        /// <summary>
        /// One auto-height row with columns of 40, the remaining width, and 40. The left arrow goes
        /// in column 0 and the title in 1. The right arrow and the Done layout both go in column 2,
        /// relying on the visibility rules above to keep them from showing together.
        /// </summary>
        private Grid CreateButtonGrid(StackLayout leftButtonLayout, Label headerLabel, StackLayout rightButtonLayout, Layout finishButtonLayout)
        {
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(16, 8, 16, 8)
            };

            grid.RowDefinitions.Add(
                new RowDefinition
                {
                    Height = GridLength.Auto
                });

            grid.ColumnDefinitions.Add(
                new ColumnDefinition
                {
                    Width = new GridLength(40)
                });

            grid.ColumnDefinitions.Add(
                new ColumnDefinition
                {
                    Width = new GridLength(1, GridUnitType.Star)
                });

            grid.ColumnDefinitions.Add(
                new ColumnDefinition
                {
                    Width = new GridLength(40)
                });

            grid.Children.Add(leftButtonLayout, 0, 0);
            grid.Children.Add(headerLabel, 1, 0);
            grid.Children.Add(rightButtonLayout, 2, 0);
            grid.Children.Add(finishButtonLayout, 2, 0);
            return grid;
        }

        /// <summary>
        /// Advances only while another page exists, so a tap on the last page does nothing. The new
        /// index takes effect later, because PagingScrollView posts the change to the main thread.
        /// </summary>
        private StackLayout CreateRightButtonLayout(PagingScrollView pager)
        {
            var rightButtonLayout = new StackLayout
            {
                Style = (Style) App.Instance.Resources["StylePagerImageButtonLayout"],
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };

            var rightButton = new CustomImageButton
            {
                Source = "ic_button_right",
                Style = (Style) App.Instance.Resources["StylePagerImageButton"],
                TintColor = (Color) App.Instance.Resources["PrimaryAppColor"],
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Command =
                    new Command(() =>
                    {
                        if (pager.SelectedIndex + 1 < pager.ItemsSource.Count)
                        {
                            pager.SelectedIndex++;
                        }
                    })
            };
            rightButtonLayout.Children.Add(rightButton);
            return rightButtonLayout;
        }

        private AbsoluteLayout CreateFinishButtonLayout()
        {
            var absoluteFinishButtonLayout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            var finishButton = new Button
            {
                Style = (Style)App.Instance.Resources["DoneButton"],
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Text = AppResources.CaptionDone
            };
            // Disables itself before running the callback, so further taps cannot run it again.
            finishButton.Command = new Command(() =>
                                  {
                                      finishButton.IsEnabled = false;
                                      if (_rateLessonAndNavigateBackTask != null)
                                      {
                                          _rateLessonAndNavigateBackTask();
                                      }
                                  });
            // The position is proportional (centered horizontally, at the bottom), while the 100
            // by 40 size stays absolute.
            AbsoluteLayout.SetLayoutBounds(finishButton, new Rectangle(0.5, 1, 100, 40));
            AbsoluteLayout.SetLayoutFlags(finishButton, AbsoluteLayoutFlags.PositionProportional);
            absoluteFinishButtonLayout.Children.Add(finishButton);
            return absoluteFinishButtonLayout;
        }

        /// <summary>
        /// Mirror of the right arrow: steps back only while the index is above 0.
        /// </summary>
        private StackLayout CreateLeftButtonLayout(PagingScrollView pager)
        {
            var leftButtonLayout = new StackLayout
            {
                Style = (Style)App.Instance.Resources["StylePagerImageButtonLayout"],
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            var leftButton = new CustomImageButton
            {
                Source = "ic_button_left",
                Style = (Style) App.Instance.Resources["StylePagerImageButton"],
                TintColor = (Color) App.Instance.Resources["PrimaryAppColor"],
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Command = new Command(() =>
                {
                    if (pager.SelectedIndex - 1 >= 0)
                    {
                        pager.SelectedIndex--;
                    }
                })
            };
            leftButtonLayout.Children.Add(leftButton);
            return leftButtonLayout;
        }

        /// <summary>
        /// Width is the base width minus the margin, and height is the base width divided by the
        /// ratio, each floored at defaultDimension. For a base width of 360, margin 32 and ratio
        /// 16/9, this gives 328 wide and 202.5 high. Height uses the full base width, not the
        /// reduced one.
        /// </summary>
        private void FillWidthWithRatio(View view, View baseView, int defaultDimension, int margin, double ratio)
        {
            view.WidthRequest = Math.Max(baseView.Width - margin, defaultDimension);
            view.HeightRequest = Math.Max(defaultDimension, baseView.Width * (1 / ratio));
        }
    }
}
