/*
 * Implements the logging IOutput interface with a Write method that discards every message.
 */
using Xamarin.Forms;

using Telravio.Core.Logging;

namespace GalneNix.Services
{
    public class WriteLogBridgeService : IOutput
    {
        public void Write(LogMessage message)
        {

        }
    }
}
