using System.Collections.Generic;

namespace GalneNix.Models
{
    /// <summary>
    /// The programs of the hearing aids; null when none were given.
    /// </summary>
    public class ProgramData
    {
        public ProgramData(IEnumerable<DeviceProgram> programs)
        {
            Programs = programs;
        }

        public IEnumerable<DeviceProgram> Programs { get; private set; }
    }
}
