/*
 * Fetches and submits the prefitting quiz through the model backend service. The GET of a
 * PrefittingQuiz model and the POST of one both use the same PrefittingQuiz URL from
 * IBackendUrlService.
 */
using System.Threading.Tasks;
using System.Net.Http;

namespace GalneNix.Services
{
    public class PrefittingQuizBackendService : IPrefittingQuizBackendService
    {
        private readonly IModelBackendService _modelBackendService;
        private readonly IBackendUrlService _backendUrlService;

        public PrefittingQuizBackendService(IModelBackendService modelBackendService, IBackendUrlService backendUrlService)
        {
            _modelBackendService = modelBackendService;
            _backendUrlService = backendUrlService;
        }

        public async Task<Models.PrefittingQuiz> GetPrefittingQuiz()
        {
            var url = _backendUrlService.PrefittingQuiz;
            return await _modelBackendService.GetModelObject<Models.PrefittingQuiz>(url, false);
        }

        public async Task<HttpResponseMessage> PostPrefittingQuiz(Models.PrefittingQuiz prefittingQuiz)
        {
            var url = _backendUrlService.PrefittingQuiz;
            // Returns the raw HttpResponseMessage, so the caller checks the status itself. The
            // false flag matches the one passed for the GET.
            return await _modelBackendService.PostWithResponse(url, prefittingQuiz, false);
        }
    }
}
