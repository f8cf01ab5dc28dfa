/*
 * Keeps a set of mappings from view model type to page type, and creates a page instance for a
 * given view model by looking up that view model's exact runtime type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telravio.Core.Logging;

namespace Telravio.Core.MVVM
{
	public class ResolveViewForViewModelService : IResolveViewForViewModelService
	{
		public HashSet<NavigationMapping<Type, Type>> Mappings { get; private set; }

		public ResolveViewForViewModelService()
		{
			Mappings = new HashSet<NavigationMapping<Type, Type>>();
		}

		public void AddMapping(NavigationMapping<Type, Type> navigationMapping)
		{
			Mappings.Add(navigationMapping);
		}

		public void AddMappings(IEnumerable<NavigationMapping<Type, Type>> mappings)
		{
			if (mappings == null)
			{
				return;
			}

			foreach (var navigationMapping in mappings)
			{
				AddMapping(navigationMapping);
			}
		}

		public object CreateForViewModel<TView, TViewModel>(TViewModel viewModel)
		{
			// Matching uses the exact runtime type, so a subclass of a mapped view model finds no
			// mapping. viewModel must not be null, since GetType is called on it.
			var correctMapping =
				Mappings.FirstOrDefault(mapping =>
				{
					var mappedViewModel = mapping.ViewModel;

					return viewModel.GetType() == mappedViewModel;
				});

			// With no match, FirstOrDefault returns a default mapping whose Page is null; that
			// case is logged and answered with default(TView).
			var viewToCreate = correctMapping.Page;
			if (viewToCreate == null)
			{
				Log.Error("Mapping not correct, maybe completely missing");
				return default(TView);
			}
			// The page type needs a public parameterless constructor and must be castable to
			// TView.
			return (TView)Activator.CreateInstance(viewToCreate);
		}
	}
}
