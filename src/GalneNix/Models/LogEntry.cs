/*
 * Turns a LogMessage into a display row: a formatted timestamp, the type name, the content, and
 * colours chosen by message type.
 */
using Telravio.Core.Logging;
using Xamarin.Forms;

namespace GalneNix.Models
{
    public class LogEntry
    {
        public string Timestamp { get; set; }

        public string Type { get; set; }

        public string Content { get; set; }

        public Color BackgroundColor { get; set; }

        public Color TextColor { get; set; }

        public LogEntry()
        {
            
        }

        public LogEntry(LogMessage logMessage)
        {
            // The "G" pattern is culture-sensitive, so the timestamp text follows the current
            // culture.
            Timestamp = logMessage.Timestamp.ToString("G");
            Type = logMessage.Type.ToString();
            Content = logMessage.Content;

            // The text colour is set first because the background is derived from it.
            TextColor = ColorFromType(logMessage.Type);
            // MultiplyAlpha keeps the hue; the opaque colours from ColorFromType give a background
            // at 0.1 alpha.
            BackgroundColor = TextColor.MultiplyAlpha(0.1);
        }

        /// <summary>
        /// Each log level gets its own text colour; None and unknown types fall back to gray.
        /// </summary>
        static Color ColorFromType(LogMessageType type)
		{
			switch (type)
			{
				case LogMessageType.Log:
					return Color.FromHex("3F51B5");
				case LogMessageType.Error:
					return Color.FromHex("F44336");
				case LogMessageType.CriticalError:
					return Color.FromHex("FF9800");
				case LogMessageType.Exception:
					return Color.FromHex("FFEB3B");
				case LogMessageType.Warning:
					return Color.FromHex("FF5722");
			    case LogMessageType.None:
			        return Color.Gray;
                default:
				return Color.Gray;
			}
		}
    }
}
