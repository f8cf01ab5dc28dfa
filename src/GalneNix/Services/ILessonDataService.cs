/*
 * Adds lesson lookup by URI or by LessonCategory on top of the base data service. That service's
 * data is a wrapped dictionary of LessonData keyed by string.
 */
namespace GalneNix.Services
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Models;

    public interface ILessonDataService : IBaseDataService<ModelCollectionWrapper<IDictionary<string, LessonData>>>
    {
        /// <summary>
        /// Gets the lesson.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <returns></returns>
        Task<Lesson> GetLessonAsync(string uri);

        Task<Lesson> GetLessonAsync(LessonCategory lessonCategory);
    }
}
