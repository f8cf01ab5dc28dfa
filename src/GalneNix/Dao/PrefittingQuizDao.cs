/*
 * Maps a PrefittingQuiz to a SQLite row keyed by the quiz Id as a string; without an Id the key is
 * the hash code of an anonymous object holding int.MaxValue, a value that does not depend on the
 * quiz.
 */
using GalneNix.Models;
using SQLite.Net.Attributes;

namespace GalneNix.Dao
{
    public class PrefittingQuizDao
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string QuizVersion { get; set; }
        public string QuizTitle { get; set; }

        public static PrefittingQuizDao FromModel(PrefittingQuiz prefittingQuiz)
        {
            return new PrefittingQuizDao
                   {
                       Id = prefittingQuiz.Id?.ToString() ?? new { int.MaxValue }.GetHashCode().ToString(),
                       QuizTitle = prefittingQuiz.QuizTitle,
                       QuizVersion = prefittingQuiz.QuizVersion
                   };
        }
    }
}
