/*
 * Collects navigation settings through chainable With* setters, each returning the same builder,
 * and turns them into a BaseNavigationArgs in BuildBase. The fields are protected, so a subclass
 * can add settings and build from the same state.
 */
using Telravio.Core.Navigation;

namespace Telravio.Core.Builder
{
	public class BaseNavigationArgsBuilder
	{
		protected NavigationMode _navigationMode;
		protected object _payload;
		protected NavigationFeature _navigationFeature;
		protected ToolbarArgs _toolbarItem;

		/// <summary>
		/// Each call creates a new BaseNavigationArgs from the current field values, so one builder
		/// can be built from more than once. Fields never set keep their defaults, so an untouched
		/// builder gives the empty arguments that NavigationService uses when a caller passes none.
		/// </summary>
		public BaseNavigationArgs BuildBase()
		{
			return new BaseNavigationArgs
			{
				Payload = _payload,
				NavigationMode = _navigationMode,
				NavigationFeature = _navigationFeature,
				ToolbarItem = _toolbarItem
			};
		}

		public BaseNavigationArgsBuilder WithNavigationMode(NavigationMode navigationMode)
		{
			_navigationMode = navigationMode;
			return this;
		}

		public BaseNavigationArgsBuilder WithPayload(object payload)
		{
			_payload = payload;
			return this;
		}

		public BaseNavigationArgsBuilder WithNavigationFeature(NavigationFeature navigationFeature)
		{
			_navigationFeature = navigationFeature;
			return this;
		}

		public BaseNavigationArgsBuilder WithToolbar(ToolbarArgs toolbarItem)
		{
			_toolbarItem = toolbarItem;
			return this;
		}
	}
}
