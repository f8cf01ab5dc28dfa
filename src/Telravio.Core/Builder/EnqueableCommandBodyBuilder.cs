/*
 * Fluent builder that holds one Action and wraps it in an EnqueableCommandBody on Build; without
 * WithActionToExecute the body carries a null action.
 */
using System;
using Telravio.Core.Models;

namespace Telravio.Core.Builder
{
	public class EnqueableCommandBodyBuilder
	{
		private Action _toBeExecuted;

		public EnqueableCommandBody Build()
		{
			return new EnqueableCommandBody(_toBeExecuted);
		}

		public EnqueableCommandBodyBuilder WithActionToExecute(Action toBeExecuted)
		{
			_toBeExecuted = toBeExecuted;
			return this;
		}
	}
}
