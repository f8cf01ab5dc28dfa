/*
 * Submits quiz outcomes to the backend. An assignment rating goes to a URL built from the
 * assignment's id. It carries option ids, plus per-ear last active program and fit data ids when a
 * data logging service is registered. A satisfaction result goes to the interactions endpoint with
 * the selected options' URIs. After each post, an app-data update request and an
 * assignment-submitted message are broadcast. A non-success response is logged inside PostModel
 * and not thrown, so it does not stop these messages.
 */
using System;
using Autofac;
using GalneNix.Models;
using System.Threading.Tasks;
using System.Collections.Generic;
using Telravio.Core.MVVM;
using Xamarin.Forms;
using Telravio.Core.Logging;
using GalneNix.Messages;
using Newtonsoft.Json;
using Foundation.Core.BusinessLayer.Configuration;

namespace GalneNix.Services
{
    public class SubmitQuizResultService : ISubmitQuizResultService
    {
        readonly IBackendUrlService _backendUrlService;
        readonly ILocator _locator;
        readonly IModelBackendService _modelBackendService;
        readonly IDataLoggingService _dataLoggingService;

        public SubmitQuizResultService(IModelBackendService modelBackendService, IBackendUrlService backendUrlService)
        {            
            _backendUrlService = backendUrlService;
            // The locator comes from the static App.Locator at construction, not from the
            // constructor's parameters.
            _locator = App.Locator;
            _modelBackendService = modelBackendService;
        }

        public async Task PostAssignmentResult(int rating, List<Option> options, string assigmentUri)
        {
            var assigmentId = GalneNix.Models.ApiLink.GetIdFromLink(assigmentUri);
            // The id taken from the link fills the format placeholder in the template's
            // OriginalString; a template with one {0} and id "42" gets 42 in its place.
            var assignmentUri = string.Format(_backendUrlService.AssignmentRating.OriginalString, assigmentId);
         
            // Without data logging, the rating is posted with no device IDs. This path still
            // sends both messages before returning.
            if (!_locator.IsRegistered<IDataLoggingService>())
            {
                await PostAssignment(rating, options, assignmentUri, null, null, null, null);
                MessagingCenter.Send<object, AppDataUpdateRequestMessage>(this, typeof(AppDataUpdateRequestMessage).Name, new AppDataUpdateRequestMessage());
                MessagingCenter.Send<ISubmitQuizResultService, AssignmentResultSubmittedMessage>(this, typeof(AssignmentResultSubmittedMessage).Name, new AssignmentResultSubmittedMessage());
                return;
            }

            IDataLoggingService dataLoggingService = _locator.Resolve<IDataLoggingService>();
            // The four lookups run one after another: program info for left and right, then fit
            // data ids for left and right.
            var leftActiveProgramInfo = await dataLoggingService.GetLastActiveProgramId(EnumEarSide.Left);
            var rightActiveProgramInfo = await dataLoggingService.GetLastActiveProgramId(EnumEarSide.Right);
            var leftFitBitId = await dataLoggingService.GetLastFitBitDataId(EnumEarSide.Left);
            var rightFitBitId = await dataLoggingService.GetLastFitBitDataId(EnumEarSide.Right);

            await PostAssignment(rating, options, assignmentUri, leftFitBitId, rightFitBitId, leftActiveProgramInfo, rightActiveProgramInfo);

            MessagingCenter.Send<object, AppDataUpdateRequestMessage>(this, typeof(AppDataUpdateRequestMessage).Name, new AppDataUpdateRequestMessage());
            MessagingCenter.Send<ISubmitQuizResultService, AssignmentResultSubmittedMessage>(this, typeof(AssignmentResultSubmittedMessage).Name, new AssignmentResultSubmittedMessage());
        }

        async Task PostAssignment(int rating, List<Option> options, string assignmentUri, string leftFitBitId, string rightFitBitId, string leftActiveProgramInfo , string rightActiveProgramInfo)
        {
            var assignmentRating = new AssignmentRating
            {
                Rating = rating,
                SelectedOptions = GetOptionsId(options),
                LeftFitBitDataId = leftFitBitId,
                RightFitBitDataId = rightFitBitId,
                LeftActiveProgramInfo = leftActiveProgramInfo,
                RightActiveProgramInfo = rightActiveProgramInfo
            };

            // The string overload converts to an absolute Uri, and PostModel strips any "{?...}"
            // suffix before posting.
            await _modelBackendService.PostModel(assignmentUri, assignmentRating);
        }

        public async Task PostSatisfactionResult(int rating, List<Option> options)
        {
            var satisfactionResult = new SatisfactionResult()
            {
                Rating = rating,
                SelectedOptions = GetOptionsUriList(options)
            };

            // With isRetry false, a 401 can trigger one relogin and a single retry.
            await _modelBackendService.PostModel(_backendUrlService.Interactions, satisfactionResult, false);

            MessagingCenter.Send<object, AppDataUpdateRequestMessage>(this, typeof(AppDataUpdateRequestMessage).Name, new AppDataUpdateRequestMessage());
            MessagingCenter.Send<ISubmitQuizResultService, AssignmentResultSubmittedMessage>(this, typeof(AssignmentResultSubmittedMessage).Name, new AssignmentResultSubmittedMessage());
        }

        /// <summary>
        /// A null list yields an empty list; order and duplicates of the options are kept.
        /// </summary>
        List<string> GetOptionsUriList(List<Option> options)
        {
            var returnList = new List<string>();
            if (options != null)
            {
                foreach (var option in options)
                {
                    returnList.Add(option.Uri);
                }
            }
            return returnList;
           
        }

        IEnumerable<int> GetOptionsId(IEnumerable<Option>options)
        {
            // A set, so repeated option ids are sent once.
            var returnSet = new HashSet<int>();
            if (options == null)
                return returnSet;

            foreach (var option in options)
            {
                // The parse result is ignored, so a non-numeric id adds 0. Example: ids "3", "3"
                // and "x" give {3, 0}.
                var success = Int32.TryParse(ApiLink.GetIdFromLink(option.Uri),out var id);
                returnSet.Add(id);
            }
            return returnSet;
        }


    }
}
