/*
 * Maps view-model types to view types, one mapping at a time or in bulk. It also creates the view
 * object for a given view model instance and returns it as object.
 */
using System.Collections.Generic;

namespace Telravio.Core.MVVM
{
    public interface IResolveViewForViewModelService
    {
        void AddMapping(NavigationMapping<System.Type, System.Type> navigationMapping);
        void AddMappings(IEnumerable<NavigationMapping<System.Type, System.Type>> mappings);
        object CreateForViewModel<TView,TViewModel>(TViewModel viewModel);
    }
}
