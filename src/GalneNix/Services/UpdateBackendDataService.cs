/*
 * Announces through the Xamarin.Forms MessagingCenter that app data was updated, sending an
 * AppDataUpdatedMessage from this service. If that send throws, a second message carrying the
 * exception is sent and the exception is logged; nothing is awaited, so the method completes
 * synchronously.
 */
using System.Threading.Tasks;
using System;
using Telravio.Core.Patterns;
using Telravio.Core.Logging;
using GalneNix.Messages;
using Xamarin.Forms;

namespace GalneNix.Services
{
    public class UpdateBackendDataService : IUpdateBackendDataService
    {
        public async Task UpdateBackendData()
        {

                try
                {
                    MessagingCenter.Send<IUpdateBackendDataService, AppDataUpdatedMessage>(this, AppDataUpdatedMessage.MessageText, new AppDataUpdatedMessage());
                }
                catch (Exception e)
                {
                MessagingCenter.Send<IUpdateBackendDataService, AppDataUpdatedMessage>(this, AppDataUpdatedMessage.MessageText, new AppDataUpdatedMessage(e));

                Log.Exception(e);
                }
            
        }
    }
}
