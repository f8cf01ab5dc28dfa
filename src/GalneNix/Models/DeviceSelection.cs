/*
 * Pairs a left and a right hearing device with a persistence flag and a TeleCare version. Unlike
 * most models here, it carries no JsonConverter attribute of its own.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using GalneNix.Enums;

namespace GalneNix.Models
{
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	public class DeviceSelection : BaseModel
	{
		/// <summary>
		/// When null, the device is left out of serialized output rather than written as null; the
		/// same holds for RightDevice and TeleCareVersion.
		/// </summary>
		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used be Newtonsoft.Json for deserialization")]
		[JsonProperty("leftDevice", NullValueHandling = NullValueHandling.Ignore)]
		public HearingDevice LeftDevice { get; set; }
		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used be Newtonsoft.Json for deserialization")]
		[JsonProperty("rightDevice", NullValueHandling = NullValueHandling.Ignore)]
		public HearingDevice RightDevice { get; set; }
		/// <summary>
		/// Always written; false when the JSON lacks the key.
		/// </summary>
		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used be Newtonsoft.Json for deserialization")]
		[JsonProperty("persistentConfiguration")]
		public bool PersistentConfiguration { get; set; }
        [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used be Newtonsoft.Json for deserialization"), JsonProperty("teleCareVersion", NullValueHandling = NullValueHandling.Ignore)]
        public TeleCareVersion TeleCareVersion { get; set; }
	}
}
