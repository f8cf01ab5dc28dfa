/*
 * An answer option of a question, with text, order and the question it leads to, held either as a
 * link or as an embedded object.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using GalneNix.Services;

namespace GalneNix.Models
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    [JsonConverter(typeof(JsonPathConverter))]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
	public class Option : BaseModel
	{
		[JsonProperty("_links.nextQuestion.href")]
		public string NextQuestionUri { get; set; }

        [JsonProperty("nextQuestion")]
        [JsonConverter(typeof(JsonPathConverter))]
        public Question NextQuestion { get; set; }

		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used be Newtonsoft.Json for deserialization")]
		[JsonProperty("text")]
		public string Text { get; set; }

		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used be Newtonsoft.Json for deserialization")]
		[JsonProperty("order")]
		public int Order { get; set; }

		/// <summary>
		/// Builds an Option from a prefitting quiz option by copying Id, Order and Text and
		/// attaching the given next question. Uri and NextQuestionUri stay null, and a null option
		/// throws NullReferenceException.
		/// </summary>
		public static Option FromPrefittingOption(PrefittingQuizOption option, Question nextQuestionInPrefittingQuiz)
		{
			return new Option {Id = option.Id, NextQuestion = nextQuestionInPrefittingQuiz, Order = option.Order, Text = option.Text};
		}
	}
}
