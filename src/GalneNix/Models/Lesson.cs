/*
 * JSON model of a lesson with text fields, a start question, contents, a media item and a string
 * type code. Type is not serialized; it translates between TypeText and LessonType and falls back
 * to Task in both directions.
 */
using System.Collections.Generic;
using GalneNix.Services;
using Newtonsoft.Json;

namespace GalneNix.Models
{
	[JsonConverter(typeof(JsonPathConverter))]
	[JsonObject(MemberSerialization.OptIn)]
	public class Lesson : BaseModel
	{
		const string TaskLessonKey = "TASK_LESSON";
		const string EducationalLessonKey = "EDUCATIONAL_LESSON";

		[JsonProperty("title")]
		public string Title { get; set; }

		[JsonProperty("heading")]
		public string Heading { get; set; }

		[JsonProperty("type")]
		public string TypeText { get; set; }

		public LessonType Type
		{
			get
			{
				// A null or unrecognised code, for example "QUIZ", reads as Task.
				if (TypeText != null)
				{
					if (TypeText == TaskLessonKey)
					{
						return LessonType.Task;
					}
					if (TypeText == EducationalLessonKey)
					{
						return LessonType.Educational;
					}
				}
				return LessonType.Task;
			}

			// Writing Educational stores the educational key, and every other value stores the
			// task key, so reading an unknown code and writing it back replaces it.
			set
			{
				switch (value)
				{
					case LessonType.Educational:
					TypeText = EducationalLessonKey;
					break;
					case LessonType.Task:
					TypeText = TaskLessonKey;
					break;
					default:
					TypeText = TaskLessonKey;
					break;
				}
			}
		}

		[JsonProperty("startQuestion")]
		public Question StartQuestion { get; set; }

		[JsonProperty("_embedded.contents")]
		[JsonConverter(typeof(JsonPathConverter))]
		public List<Content> Contents { get; set; }

		[JsonProperty("description")]
		public string Description { get; set; }

		[JsonProperty("summary")]
		public string Summary { get; set; }

		[JsonProperty("howTo")]
		public string HowTo { get; set; }

		[JsonProperty("xmlIdentifier")]
		public string XmlIdentifier { get; set; }

		[JsonProperty("mediaItem")]
		public MediaItem mediaItem { get; set; }
	}
}
