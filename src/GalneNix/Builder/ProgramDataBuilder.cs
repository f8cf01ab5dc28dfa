/*
 * Wraps a program sequence in a ProgramData; Build passes on the stored sequence as given, or null
 * if WithPrograms was never called.
 */
using System.Collections.Generic;
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class ProgramDataBuilder
    {
        private IEnumerable<DeviceProgram> _devicePrograms;

        public ProgramData Build()
        {

            return new ProgramData(_devicePrograms);
        }

        public ProgramDataBuilder WithPrograms(IEnumerable<DeviceProgram> devicePrograms)
        {

            _devicePrograms = devicePrograms;
            return this;
        }

    }
}
