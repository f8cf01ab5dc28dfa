/*
 * JSON model of a quiz question with texts, category, options and an options link; it can also be
 * built from a PrefittingQuestion. IsMultiSelect and Order have no JsonProperty, so opt-in
 * serialization skips them.
 */
using System.Collections.Generic;

using GalneNix.Services;

using Newtonsoft.Json;

namespace GalneNix.Models
{
	[JsonConverter(typeof(JsonPathConverter))]
	[JsonObject(MemberSerialization.OptIn)]
	public class Question : BaseModel
	{
		[JsonProperty("title")]
		public string Title { get; set; }
		[JsonProperty("subtitle")]
		public string Subtitle { get; set; }
		[JsonProperty("text")]
		public string Text { get; set; }
		[JsonProperty("category")]
		public string Category { get; set; }

		List<Option> _options;
		[JsonProperty("options")]
		[JsonConverter(typeof(JsonPathConverter))]
		public List<Option> Options
		{
			get { return _options; }
			// Assigns only while _options is null: setting list A then list B keeps A, and
			// assigning null first leaves the slot open for a later list.
			set
			{
				if (_options == null)
					_options = value;
			}
		}

		[JsonProperty("_links.options.href")]
		public string OptionsUri { get; set; }
		public bool IsMultiSelect { get; set; }

		public int Order { get; set; }

		public static Question FromPrefittingQuestion(PrefittingQuestion question, Question nextQuestionInQuiz)
		{
			if (question == null)
			{
				return null;
			}

			// A question with null options gets an empty list, never null.
			var options = new List<Option>();
			var prefittingOptions = question.Options;
			if (prefittingOptions != null)
			{
				foreach (var prefittingOption in prefittingOptions)
				{
					// Every option is converted with the same next question passed in.
					var option = Option.FromPrefittingOption(prefittingOption, nextQuestionInQuiz);
					options.Add(option);
				}
			}

			return new Question
			{
				Id = question.Id,
				Title = question.Text,
				Text = question.Text,
				Subtitle = question.Subtext,
				Options = options,
				IsMultiSelect = question.MultiSelection,
				Order = question.Order
			};
		}
	}
}
