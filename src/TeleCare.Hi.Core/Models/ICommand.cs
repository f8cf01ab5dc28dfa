/*
 * Shape of a device command: its id byte, classifier category and target side.
 */
using Foundation.Core.BusinessLayer.Commands;
using TeleCare.Hi.Core.Types;

namespace TeleCare.Hi.Core.Models
{
    public interface ICommand
    {
        byte CommandId { get; set; }
        EnumCommandClassifier Classifier { get; set; }
        EnumSide HiSide { get; set; }
    }
}
