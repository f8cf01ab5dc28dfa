using TeleCare.Hi.Ble.Models;
using TeleCare.Hi.Core.Types;

namespace TeleCare.Hi.Ble.Services
{
    public interface IBleAnswerParser
    {
        /// <summary>
        /// Chooses how to decode the data by characteristic UUID, and returns an untyped object.
        /// </summary>
        object Parse(string uuid,byte[] answerData);
    }
}
