/*
 * Wraps a SignalR client hub connection behind interfaces and creates it from a URL through a
 * factory, covering start, stop, proxy creation, headers, and state-change and error
 * subscriptions.
 */
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Client;

namespace DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Contracts
{
	using System;

	public interface IHubConnectionWrapper
	{
		Task Start();
		void Stop();
		IHubProxy CreateHubProxy(string hubName);
		void AddHeader(string key, string value);
		/// <summary>
		/// Unsubscribing needs the same delegate instance that was subscribed, so keep a reference
		/// to it.
		/// </summary>
		void SubscribeToStateChanged(Action<StateChange> handler);
		void UnsubscribeFromStateChanged(Action<StateChange> handler);

		void SubscribeToError(Action<Exception> handler);
		void UnsubscribeFromError(Action<Exception> handler);
		TimeSpan HubConnectionDeadlockErrorTimeout { get; set; }
	}

	public interface IHubConnectionWrapperFactory
	{
		IHubConnectionWrapper CreateHubConnectionWrapper(string url);
	}
}
