/*
 * Value types that describe a queued command: a key naming its group, a body holding the Action to
 * run, and a flag for a dedicated thread. A result-returning variant also carries a Func and a
 * TaskCompletionSource.
 */
using System;

namespace Telravio.Core.Models
{
	internal struct EnqueableCommand : IEnqueableCommand
	{
		public EnqueableCommandKey Key { get; set; }

		public EnqueableCommandBody Body { get; set; }

		public bool DedicatedThread { get; set; }
	}

	public struct EnqueableCommandBody
	{
		public Action MethodToBeInvoked { get; private set; }

		public EnqueableCommandBody(Action methodToBeInvoked)
		{
			MethodToBeInvoked = methodToBeInvoked;
		}

		public override string ToString()
		{
			return string.Format("{0}: {1}", "MethodToBeInvoked", MethodToBeInvoked);
		}
	}

	public struct EnqueableCommandBodyWithResult<TReturned>
	{
		public Func<TReturned> MethodWithResult { get; private set; }

		public EnqueableCommandBodyWithResult(Func<TReturned> methodWithResult)
		{
			MethodWithResult = methodWithResult;
		}

		/// <summary>
		/// Lets a Func&lt;TReturned&gt; be assigned directly wherever a result body is expected.
		/// </summary>
		public static implicit operator EnqueableCommandBodyWithResult<TReturned>(Func<TReturned> methodWithResult)
		{
			return new EnqueableCommandBodyWithResult<TReturned>(methodWithResult);
		}

		public override string ToString()
		{
			return string.Format("{0}: {1}", "MethodWithResult", MethodWithResult);
		}
	}

	public struct EnqueableCommandKey
	{
		private const string KeyForGeneralCommand = "General";

		private string _value;
		public string Value
		{
			get
			{
				// A null or never-set value reads as General, so
				// default(EnqueableCommandKey).Value and new EnqueableCommandKey(null).Value both
				// return General.
				return _value ?? KeyForGeneralCommand;
			}
			set
			{
				_value = value;
			}
		}
		
		public EnqueableCommandKey(string keyValue) : this()
		{
			Value = keyValue;
		}
		
		public override string ToString()
		{
			return string.Format("{0}: {1}", "Value", Value);
		}
	}

	internal struct EnqueableCommandWithResult<TReturned> : IEnqueableCommandWithResult<TReturned>
	{
		public EnqueableCommandKey Key { get; set; }

		public EnqueableCommandBody Body { get; set; }

		public bool DedicatedThread { get; set; }

		public EnqueableCommandBodyWithResult<TReturned> BodydWithResult { get; set; }

		/// <summary>
		/// Paired with BodydWithResult, so that the function's result can be surfaced as a Task
		/// through this source.
		/// </summary>
		public System.Threading.Tasks.TaskCompletionSource<TReturned> TaskCompletionSource { get; set; }
	}
}
