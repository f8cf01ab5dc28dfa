namespace GalneNix.Models
{
	public struct AppInfo
	{
	    public string Version { get; private set; }
		public string Build { get; private set; }

		public AppInfo(string version, string build) : this()
		{
			Version = version;
			Build = build;
		}

		public override string ToString()
		{
			// Build comes first; the match keeps the first four dot-separated numbers, where the
			// first three are one digit each and the dot matches any character.
			var lcVersion = Build + "." + Version;
            var regex = new System.Text.RegularExpressions.Regex("(\\d.\\d.\\d.\\d+)").Match(lcVersion);
		    // Empty string when nothing matches.
		    return regex.Value;
		}
	}
}
