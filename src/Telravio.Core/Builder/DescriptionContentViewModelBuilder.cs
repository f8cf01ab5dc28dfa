/*
 * Fluent builder that stores one description string and copies it into a new
 * DescriptionContentViewModel on every Build call; an unset description stays null.
 */
using Telravio.Core.Notifications.ViewModels;

namespace Telravio.Core.Builder
{
	public class DescriptionContentViewModelBuilder
	{
		private string _description;

		public DescriptionContentViewModel Build()
		{
			return new DescriptionContentViewModel
			{
				Description = _description
			};
		}

		public DescriptionContentViewModelBuilder WithDescriptionText(string description)
		{
			_description = description;
			return this;
		}
	}
}
