/*
 * Runs actions on the Xamarin.Forms main thread by queuing them with BeginInvokeOnMainThread, so
 * these calls return before the action runs.
 */
using System;
using Telravio.Core.Logging;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace GalneNix.Services
{
	public class FormsUiThreadProviderService : IUiThreadProviderService
	{
		public void ExecuteOnUiThread(Action toExecute)
        {
            RunOnMainThread (toExecute);
        }

        static void RunOnMainThread(Action toExecute)
		{
			Xamarin.Forms.Device.BeginInvokeOnMainThread(toExecute);
        }

        public void ExecuteOnUiThreadWithCallback(Action toExecute, Action callbackOnExecuted)
        {
            // The action runs on the UI thread and any exception from it is logged. The callback
            // is then queued from a background task as a separate UI-thread call, so it runs after
            // the action even when the action failed.
            Action executeOnUi = () =>
            {
                try
                {
					toExecute();
                }
				catch(Exception ex)
				{
					Log.Exception(ex);
				}
                finally
                {
                    Task.Run(() =>
                    {
                     try
                     {
						ExecuteOnUiThread(callbackOnExecuted);
                     }
					 catch(Exception ex)
					 {
						Log.Exception(ex);
					 }
                    });
                }
            };
            ExecuteOnUiThread(executeOnUi);
        }
    }
}
