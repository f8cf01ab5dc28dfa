/*
 * Turns the answer bytes for a characteristic uuid into a dynamic, untyped result.
 */
namespace BluetoothLE.Core.BusinessLayer.AnswerParser
{
    public interface IBleAnswerParser
    {
        dynamic Parse(string uuid,byte[] answerData);
    }
}
