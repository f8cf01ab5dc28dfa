/*
 * Lessons are either educational or a task.
 */
namespace GalneNix.Models
{
	public enum LessonType
	{
		Educational,
		Task
	}
}
