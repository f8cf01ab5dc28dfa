namespace GalneNix.Services
{
    #region Using Directives

    using System.Threading.Tasks;
    using Models;
    using Models.Backend.Wrappers;

    #endregion

    /// <summary>
    /// Wrapps all Education - Lesson backend connections.
    /// </summary>
    public interface ILessonBackendService
    {
        /// <summary>
        /// Gets and parses the EducationLesson.
        /// </summary>
        /// <param name="category">The Category.</param>
        /// <param name="device">THe device.</param>
        /// <returns>
        /// Task
        /// </returns>
        Task<EducationLessonsWrapper> GetLessons(LessonCategory category, HearingDevice device);

        /// <summary>
        /// Overload that gets lessons for a category without naming a device.
        /// </summary>
        Task<EducationLessonsWrapper> GetLessons(LessonCategory category);

        /// <summary>
        /// Fetches a single lesson of the category together with its content.
        /// </summary>
        Task<Lesson> GetLessonWithContent(LessonCategory lessonCategory);

        /// <summary>
        /// Gets the lesson with content.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <returns></returns>
        Task<Lesson> GetLessonWithContent(string uri);
    }
}
