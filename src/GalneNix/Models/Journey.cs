/*
 * JSON model of a journey: assignments, customer, device selections, progress, unread counters,
 * module length, dates, and type and status enums. Several keys are dotted paths into nested
 * _embedded collections. Newtonsoft alone would treat such a key as one literal name, so the
 * mapping relies on the JsonPathConverter set on the class and on Assignments.
 */
using System.Collections.Generic;
using GalneNix.Enums;
using GalneNix.Services;
using Newtonsoft.Json;

namespace GalneNix.Models
{
	[JsonConverter(typeof(JsonPathConverter))]
	[JsonObject(MemberSerialization.OptIn)]
	public class Journey : BaseModel
	{
		[JsonProperty("assignments._embedded.assignmentHals")]
		[JsonConverter(typeof(JsonPathConverter))]
		public List<Assignment> Assignments { get; set; }

		[JsonProperty("customer")]
		public Customer Customer { get; set; }

		[JsonProperty("hearingDeviceSelections._embedded.hearingDeviceSelectionHals")]
		public List<DeviceSelection> DeviceSelections { get; set; }

		[JsonProperty("currentJourneyProgress")]
		public double CurrentJourneyProgress { get; set; }

		[JsonProperty("unreadChatInteractions")]
		public int UnreadChatInteractions { get; set; }

		[JsonProperty("unreadSettingInteractions")]
		public int UnreadSettingInteractions { get; set; }

		[JsonProperty("moduleLength")]
		public int ModuleLength { get; set; }

		/// <summary>
		/// Dates stay as raw strings; no parsing happens here.
		/// </summary>
		[JsonProperty("createDate")]
		public string CreateDateText { get; set; }

		[JsonProperty("startedOn")]
		public string StartDateText { get; set; }

		[JsonProperty("journeyType")]
		public JourneyType JourneyType { get; set; }

		[JsonProperty("status")]
		public JourneyStatus JourneyStatus { get; set; }
	}
}
