/*
 * Post interaction whose Type is fixed to "CALL" when constructed.
 */
namespace GalneNix.Models
{
	public class CallPostInteraction : BasePostInteraction
	{
		public CallPostInteraction()
		{
			Type = "CALL";
		}
	}
}
