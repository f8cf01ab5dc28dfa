namespace GalneNix.Models
{
    /// <summary>
    /// One answer a quiz question offers: its option id and the text shown for it.
    /// </summary>
    public struct QuestionSectionOption
    {
        public OptionId Id { get; private set; }

        public string Title { get; private set; }

        public QuestionSectionOption(OptionId id, string title) : this()
        {
            Id = id;
            Title = title;
        }
    }
}
