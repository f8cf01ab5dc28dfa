/*
 * Pairs a view model with a page, and FromTypes builds the Type-to-Type form through the fluent
 * builder below. Because this is a struct with default value equality, two mappings holding the
 * same pair compare equal, so a HashSet keeps only one of them.
 */
using System;

namespace Telravio.Core.MVVM
{
	public struct NavigationMapping<TViewModel, TPage>
	{
		public TViewModel ViewModel { get; private set; }
		public TPage Page { get; private set; }

		/// <summary>
		/// Chaining to this() lets the auto-properties be assigned inside the struct constructor.
		/// </summary>
		public NavigationMapping(TViewModel viewModel, TPage page) : this()
		{
			ViewModel = viewModel;
			Page = page;
		}

		public static NavigationMapping<Type, Type> FromTypes(Type viewModelType, Type pageType)
		{
			return new NavigationMappingBuilder<Type, Type>().WithViewModel(viewModelType).WithPage(pageType).Build();
		}
	}

	public class NavigationMappingBuilder<TViewModel, TPage>
	{
		private TViewModel _viewModel;
		private TPage _page;

		public NavigationMappingBuilder<TViewModel, TPage> WithViewModel(TViewModel viewModel)
		{
			_viewModel = viewModel;
			return this;
		}

		public NavigationMappingBuilder<TViewModel, TPage> WithPage(TPage page)
		{
			_page = page;
			return this;
		}

		public NavigationMapping<TViewModel, TPage> Build()
		{
			return new NavigationMapping<TViewModel, TPage>(_viewModel, _page);
		}
	}
}
