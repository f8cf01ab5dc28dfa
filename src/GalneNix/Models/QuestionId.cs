/*
 * Integer wrapper for a quiz question id, set only through the constructor.
 */
namespace GalneNix.Models
{
    public struct QuestionId
    {
        public int Value
        {
            get;
            private set;
        }

        public QuestionId(int id) : this()
        {
            this.Value = id;
        }
    }
}
