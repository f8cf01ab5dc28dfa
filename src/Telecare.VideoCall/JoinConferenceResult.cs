/*
 * Result type of JoinConferenceAsync; it carries no data.
 */
namespace Telecare.VideoCall
{
	public class JoinConferenceResult
	{
		public JoinConferenceResult()
		{

		}
	}
}
