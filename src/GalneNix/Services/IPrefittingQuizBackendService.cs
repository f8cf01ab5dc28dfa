namespace GalneNix.Services
{
    using System.Net.Http;
    using System.Threading.Tasks;
    using GalneNix.Models;

    /// <summary>
    /// Backend access for the prefitting quiz.
    /// </summary>
    public interface IPrefittingQuizBackendService
    {
        /// <summary>
        /// Gets the prefitting quiz from the backend.
        /// </summary>
        /// <returns>
        /// Quiz
        /// </returns>
        Task<PrefittingQuiz> GetPrefittingQuiz();

        /// <summary>
        /// Posts a prefitting quiz.
        /// </summary>
        /// <returns></returns>
        Task<HttpResponseMessage> PostPrefittingQuiz(PrefittingQuiz prefittingQuiz);
    }
}
