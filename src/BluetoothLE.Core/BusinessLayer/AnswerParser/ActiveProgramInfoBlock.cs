/*
 * Holds the nine sub-blocks of an active program info record, each created in the constructor with
 * a fixed pair of numbers and exposed as a virtual, settable property.
 */
namespace BluetoothLE.Core.BusinessLayer.AnswerParser
{
    public class ActiveProgramInfoBlock
    {
        public ActiveProgramInfoBlock()
        {
            // The pairs chain together: each first number is the previous pair's sum (0+4=4,
            // 4+1=5, 7+2=9, 11+3=14), ending at 14+3=17, so changing one second number shifts
            // every later pair.
            UserControl = new UserControlBlock(0, 4);
            PowerManagement = new PowerManagementBlock(4, 1);
            Classifier = new ClasifierBlock(5, 1);
            AudioStreamingSources = new AudioStreamingSourcesBlock(6, 1);
            SystemSounds = new SystemSoundsBlock(7, 2);
            Finetuning = new FineTuningBlock(9, 1);
            AudioLevel = new AudioLevelsBlock(10, 1);
            OperationTime = new OperationTimeBlock(11, 3);
            TeleAudiology = new TeleAudiologyBlock(14, 3);
        }

        public virtual UserControlBlock UserControl { get; set; }

        public virtual PowerManagementBlock PowerManagement { get; set; }

        public virtual ClasifierBlock Classifier { get; set; }

        public virtual AudioStreamingSourcesBlock AudioStreamingSources { get; set; }

        public virtual SystemSoundsBlock SystemSounds { get; set; }

        public virtual OperationTimeBlock OperationTime { get; set; }

        public virtual FineTuningBlock Finetuning { get; set; }

        public virtual AudioLevelsBlock AudioLevel { get; set; }

        public virtual TeleAudiologyBlock TeleAudiology { get; set; }
    }
}
