/*
 * Loads questions from the backend through the model backend service. Single questions can be
 * fetched by numeric id or by URI, optionally with their options fetched from a separate link. The
 * full question list is gathered page by page until no next-page link remains, then wrapped in a
 * Maybe. The daily satisfaction start question is also available. Null handling differs between
 * methods: the id lookup substitutes an empty Question, while the URI and daily lookups pass null
 * through.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Telravio.Core.Logging;
using Telravio.Core.Patterns;
using Telravio.Core.Patterns.Builder;
using GalneNix.Models;
using GalneNix.Models.Backend.Wrappers;
using Newtonsoft.Json;

namespace GalneNix.Services
{
    public class QuestionBackendService : IQuestionBackendService
    {
        private readonly IBackendUrlService _backendUrlProviderService;
        private readonly IModelBackendService _modelBackendService;

        public QuestionBackendService(IBackendUrlService backendUrlService, IModelBackendService modelBackendService)
        {
            _backendUrlProviderService = backendUrlService;
            _modelBackendService = modelBackendService;
        }

        public async Task<Question> GetQuestion(int id)
        {
            var questionUri = _backendUrlProviderService.GetQuestionUrl(id, true);
            return await GetQuestionFromBackendService (questionUri);
        }

        async Task<Question> GetQuestionFromBackendService (Uri url)
        {
            var questionObject = await _modelBackendService.GetModelObject<Question>(url, false);

            if (questionObject == null)
            {
                Log.Error("Got no question");
                // An empty Question instead of null, so callers of GetQuestion(int) can read it
                // without a null check.
                return new Question();
            }
            return questionObject;

        }

        public async Task<Question> GetQuestion(string uri)
        {
            // The string overload's new Uri runs outside the model service's try, so a malformed
            // URI throws here.
            var question = await _modelBackendService.GetModelObject<Question>(uri);
            return question;
        }

        public async Task<Question> GetQuestionAndFetchOptions(string uri)
        {
          var question = await GetQuestion(uri);
            if (question == null)
            {
                Log.Error($"Tried to get question: {uri}, but got nothing back");
                return null;
            }

            // A question with a null or empty options link is returned as fetched, without an
            // extra request.
            if (question.OptionsUri != null && question.OptionsUri != string.Empty)
            {
                var optionsWrapper = await _modelBackendService.GetModelObject<OptionsWrapper>(question.OptionsUri);

                // If the options request fails or carries no list, question.Options keeps whatever
                // the question itself contained.
                if (optionsWrapper != null && optionsWrapper.Options != null)
                {
                    question.Options = optionsWrapper.Options;
                }
            }

            return question;
        }
        public async Task<Maybe<IEnumerable<Question>>> GetQuestions()
        {
            var questionsUrl = _backendUrlProviderService.Questions;

            try
            {
                var questionsFromBackend = new List<Question>();
                var currentPageUri = questionsUrl;
                QuestionWrapper currentPageWrapper;

                // Pages are fetched one at a time, and each page's questions are appended in
                // order. A null page or null Questions list throws inside the try, and any pages
                // collected so far are discarded.
                do
                {
                    currentPageWrapper = await _modelBackendService.GetModelObject<QuestionWrapper>(currentPageUri, false);
                    questionsFromBackend.AddRange(currentPageWrapper.Questions);
                    var nextPageUrl = currentPageWrapper.NextPage;

                    // Example: page one has a next-page link, so that link is requested; page two
                    // has an empty link, so the loop ends with both pages' questions.
                    if (!string.IsNullOrEmpty(nextPageUrl))
                    {
                        currentPageUri = new Uri(nextPageUrl);
                    }

                }
                while (!string.IsNullOrEmpty(currentPageWrapper.NextPage));

                // Marked valid even when zero questions were collected.
                return new MaybeBuilder<IEnumerable<Question>>()
                .WithIsValid(true)
                .WithWrappedObject(questionsFromBackend)
                .Build();
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }

            // Built without WithIsValid(true), so it is distinguishable from the valid result
            // above.
            return new MaybeBuilder<IEnumerable<Question>>()
             .Build();
        }


        public async Task<Question> GetDailySatisfactionStartQuestion()
        {
            var dailyStartQuestionUri = _backendUrlProviderService.DailySatisfactionStartQuestion;

            // Null is logged and then returned to the caller unchanged.
            var dailyStartQuestion = await _modelBackendService.GetModelObject<Question>(dailyStartQuestionUri, false);
            if (dailyStartQuestion == null)
            {
                Log.Error("Got no daily satisfaction start question");
            }
            return dailyStartQuestion;
        }
    }
}
