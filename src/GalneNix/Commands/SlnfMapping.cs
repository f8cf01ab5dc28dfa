/*
 * Maps the four direction words FRONT, BACK, RIGHT and LEFT to phone-call states of EnumSlnfState;
 * lookups use the default case-sensitive string comparer, so "front" finds nothing.
 */
using System.Collections.Generic;
using Foundation.Core.BusinessLayer.Commands;

namespace GalneNix.Commands
{
	public static class SlnfMapping
	{
		public static readonly Dictionary<string, EnumSlnfState> Commands = new Dictionary<string, EnumSlnfState>
		{
			{ "FRONT", EnumSlnfState.SLNF_STATE_PHONECALL_FRONT},
			{ "BACK", EnumSlnfState.SLNF_STATE_PHONECALL_BACK},
			{ "RIGHT", EnumSlnfState.SLNF_STATE_PHONECALL_RIGHT},
			{ "LEFT", EnumSlnfState.SLNF_STATE_PHONECALL_LEFT}
		};
	}
}
