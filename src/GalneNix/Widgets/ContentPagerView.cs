using System;
using GalneNix.Models;
using Telravio.Core.Logging;
using Xamarin.Forms;

namespace GalneNix.Widgets
{
	/// <summary>
	/// One page of a content pager: draws its ContentItem (text, image, video) the way a lesson
	/// page does, through ContentPagerViewHelper. ShowHeading and IsPrefittingContent are read when
	/// ContentItem is set, so set them first (PagingScrollView does).
	/// </summary>
	public class ContentPagerView : ContentView, IUpdatableView
	{
		public static readonly BindableProperty ShowHeadingProperty =
			BindableProperty.Create(nameof(ShowHeading), typeof(bool), typeof(ContentPagerView), false);

		public static readonly BindableProperty IsPrefittingContentProperty =
			BindableProperty.Create(nameof(IsPrefittingContent), typeof(bool), typeof(ContentPagerView), false);

		public static readonly BindableProperty ContentItemProperty =
			BindableProperty.Create(nameof(ContentItem), typeof(Content), typeof(ContentPagerView), null,
				propertyChanged: (bindable, oldValue, newValue) => ((ContentPagerView)bindable).UpdateUI());

		private readonly StackLayout _contentLayout;

		public ContentPagerView()
		{
			_contentLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.StartAndExpand
			};
			Content = _contentLayout;
		}

		public bool ShowHeading
		{
			get { return (bool)GetValue(ShowHeadingProperty); }
			set { SetValue(ShowHeadingProperty, value); }
		}

		public bool IsPrefittingContent
		{
			get { return (bool)GetValue(IsPrefittingContentProperty); }
			set { SetValue(IsPrefittingContentProperty, value); }
		}

		public Content ContentItem
		{
			get { return (Content)GetValue(ContentItemProperty); }
			set { SetValue(ContentItemProperty, value); }
		}

		/// <summary>
		/// Redraws the page from ContentItem; a null item leaves it empty.
		/// </summary>
		public async void UpdateUI()
		{
			_contentLayout.Children.Clear();
			if (ContentItem == null)
			{
				return;
			}

			var moduleType = IsPrefittingContent ? ModuleType.Prefitting : ModuleType.Default;
			try
			{
				await new ContentPagerViewHelper(moduleType, null).AddItem(_contentLayout, ContentItem, ShowHeading);
			}
			catch (Exception e)
			{
				Log.Exception(e);
			}
		}
	}
}
