namespace GalneNix.Services
{
    #region Using Directives

    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Telravio.Core.Patterns;
    using Models;

    #endregion

    /// <summary>
    /// Wrapps all Question - backend connections. 
    /// </summary>
    public interface IQuestionBackendService
    {
        /// <summary>
        /// Gets Question and answers from network.
        /// </summary>
        /// <returns>Models.Question wrapped in a task</returns>
        Task<Question> GetQuestion(int id);

        /// <summary>
        /// Gets the first question of the daily satisfaction quiz.
        /// </summary>
        Task<Question> GetDailySatisfactionStartQuestion();

		Task<Question> GetQuestion(string uri);

        /// <summary>
        /// Unlike GetQuestion(uri), this also loads the question's options.
        /// </summary>
        Task<Question> GetQuestionAndFetchOptions(string uri);

        /// <summary>
        /// Returns no value when no questions are available.
        /// </summary>
        Task<Maybe<IEnumerable<Question>>> GetQuestions();
    }
}
