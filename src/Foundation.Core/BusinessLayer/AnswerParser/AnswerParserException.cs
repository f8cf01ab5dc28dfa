using System;

namespace Foundation.Core.BusinessLayer.AnswerParser
{
    /// <summary>
    /// An answer from a hearing aid that does not have the form its characteristic promises.
    /// </summary>
    public class AnswerParserException : Exception
    {
        public AnswerParserException(string message) : base(message)
        {
        }
    }
}
