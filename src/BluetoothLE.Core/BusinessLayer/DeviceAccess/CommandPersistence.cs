/*
 * Stores values reported for the hearing instrument in the app settings and the stored program
 * records. Except for the low-battery interval, each save is skipped while the configuration
 * manager's AppMode is TryMe. The program selection is kept on the configuration manager. Every
 * volume, tinnitus, sound control and cross control value is written to the program whose number
 * is the stored CurrentProgram, so a program change must be saved before values meant for the new
 * program. When no program matches that number, the value is dropped without an error.
 */
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.DBManager;

namespace BluetoothLE.Core.BusinessLayer.DeviceAccess
{
    public class CommandPersistence : ICommandPersistence
    {
        private readonly IFoundationConfigurationManager _foundationConfigurationManager;
        private readonly IProgramManager _programManager;

        /// <summary>
        /// Both collaborators come from the caller and are kept for the object's lifetime; no
        /// method checks them for null.
        /// </summary>
        public CommandPersistence(IFoundationConfigurationManager foundationConfigurationManager,
            IProgramManager programManager)
        {
            _foundationConfigurationManager = foundationConfigurationManager;
            _programManager = programManager;
        }

        public void SaveProgramValue(byte value)
        {
            if (EnumAppMode.TryMe != _foundationConfigurationManager.AppMode)
            {
                _foundationConfigurationManager.CurrentProgram = value;
                // The number is read back after it is stored and then checked against the program
                // count. Only a number greater than the count resets it to 0, so with three
                // programs, 4 becomes 0 while 3 is kept.
                if (_foundationConfigurationManager.CurrentProgram > _programManager.GetPrograms().Count)
                {
                    _foundationConfigurationManager.CurrentProgram = 0;
                }
            }
        }

        public void SaveReceiverMuteValue(byte value)
        {
            if (EnumAppMode.TryMe != _foundationConfigurationManager.AppMode)
            {
                // Only the byte 0x01 means muted; 0x00 and every other value store not muted.
                _foundationConfigurationManager.IsReceiverMuted = value == 0x01;
            }
        }

        public void SaveVolumeValue(byte value)
        {
            if (EnumAppMode.TryMe != _foundationConfigurationManager.AppMode)
            {
                var program = _programManager.GetProgram(_foundationConfigurationManager.CurrentProgram);
                if (program != null)
                {
                    // Both ears get the same value, and the record is saved at once so the change
                    // persists.
                    program.VcValueLeft = program.VcValueRight = value;
                    _programManager.SaveProgram(program);
                }
            }
        }

        public void SaveVolumeValue(byte value, EnumEarSide hiSide)
        {
            if (EnumAppMode.TryMe != _foundationConfigurationManager.AppMode)
            {
                var program = _programManager.GetProgram(_foundationConfigurationManager.CurrentProgram);
                if (program != null)
                {
                    // A side that is neither Left nor Right changes no value, but the program is
                    // still saved.
                    if (hiSide == EnumEarSide.Left)
                    {
                        program.VcValueLeft = value;
                    }
                    else if (EnumEarSide.Right == hiSide)
                    {
                        program.VcValueRight = value;
                    }
                    _programManager.SaveProgram(program);
                }
            }
        }

        public void SaveTinnitusVolumeValue(byte value)
        {
            if (EnumAppMode.TryMe != _foundationConfigurationManager.AppMode)
            {
                var program = _programManager.GetProgram(_foundationConfigurationManager.CurrentProgram);
                if(program!=null)
                {
                    // As with the volume overload above, one byte sets the tinnitus level for both
                    // ears.
                    program.TinnitusValueLeft = program.TinnitusValueRight = value;
                    _programManager.SaveProgram(program);
                }
            }
        }

        public void SaveTinnitusVolumeValue(byte value, EnumEarSide hiSide)
        {
            if (EnumAppMode.TryMe != _foundationConfigurationManager.AppMode)
            {
                var program = _programManager.GetProgram(_foundationConfigurationManager.CurrentProgram);
                if (program != null)
                {
                    if (hiSide == EnumEarSide.Left)
                    {
                        program.TinnitusValueLeft = value;
                    }
                    else if (EnumEarSide.Right == hiSide)
                    {
                        program.TinnitusValueRight = value;
                    }
                    _programManager.SaveProgram(program);
                }
            }
        }
        
        public void SaveSoundControlValue(byte value)
        {
            if (EnumAppMode.TryMe != _foundationConfigurationManager.AppMode)
            {
                var program = _programManager.GetProgram(_foundationConfigurationManager.CurrentProgram);
                if (program != null)
                {
                    // Sound control holds a single value per program, not one per ear.
                    program.ScValue = value;
                    _programManager.SaveProgram(program);
                }
            }
        }

        public void SaveCrossControlValue(byte value)
        {
            if (EnumAppMode.TryMe != _foundationConfigurationManager.AppMode)
            {
                var program = _programManager.GetProgram(_foundationConfigurationManager.CurrentProgram);
                if (program != null)
                {
                    program.CrossVcValue = value;
                    _programManager.SaveProgram(program);
                }
            }
        }

        public void SaveLowBatteryIntervalValue(byte value)
        {
                // This method has no TryMe check, so the interval is stored in every app mode.
                _foundationConfigurationManager.LowBatteryInterval = value;
        }
    }
}
