/*
 * Carries the chat interactions as one sequence for an event.
 */
using System.Collections.Generic;
using GalneNix.Models;

namespace GalneNix
{
	public class InteractionEventArgs
	{
		public IEnumerable<ChatInteraction> Interactions;
	}
}
