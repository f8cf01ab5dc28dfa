using System;
using SQLite.Net.Attributes;

namespace GalneNix.Dao
{
	public class LogEntryDao
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }

		public DateTime Timestamp { get; set; }

		/// <summary>
		/// Stored as text so rows stay readable whatever the enum or language setup.
		/// </summary>
		public string Type { get; set; } // string type to be database-language independent

		public string Content { get; set; }
	}
}
