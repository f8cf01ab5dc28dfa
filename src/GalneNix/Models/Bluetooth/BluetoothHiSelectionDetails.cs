/*
 * Value describing a selection: a name, the details of each device in it and a monaural flag. The
 * enumerable reference is stored as given, so later changes to its source show through.
 */
using System.Collections.Generic;

namespace GalneNix.Models.Bluetooth
{
    public struct BluetoothHiSelectionDetails
    {
        public string Name { get; private set; }

        public IEnumerable<BluetoothHiDetails> HiDetailsInSelection { get; private set; }

        public bool IsMonaural { get; private set; }

        public BluetoothHiSelectionDetails(string name, IEnumerable<BluetoothHiDetails> hiDetailsInSelection, bool isMonaural) : this()
        {
            Name = name;
            HiDetailsInSelection = hiDetailsInSelection;
            IsMonaural = isMonaural;
        }
    }
}
