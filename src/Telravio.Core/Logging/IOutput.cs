/*
 * A destination that receives each LogMessage to be written.
 */
namespace Telravio.Core.Logging
{
    public interface IOutput
    {
        void Write(LogMessage message);
    }
}
