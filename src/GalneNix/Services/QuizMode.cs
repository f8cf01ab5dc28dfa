namespace GalneNix.Services
{
    /// <summary>
    /// Enumerates the quiz modes.
    /// </summary>
    internal enum QuizMode
    {
        /// <summary>
        /// Selects which kind of quiz is running.
        /// </summary>
        Satisfaction = 0,

        Lesson = 1
    }
}
