namespace GalneNix.Services
{
    #region Using Directives

    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Models;

    #endregion

    /// <summary>
    /// Saves and retrieves the question and answers.
    /// </summary>
    public interface IQuestionRepository
    {
        /// <summary>
        /// Gets cached or loads new questions and answers from network.
        /// </summary>
        /// <returns>Models.Question wrapped in a task</returns>
        Task<IEnumerable<Question>> GetQuestionsAsync();
    }
}
