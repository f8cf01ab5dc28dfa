/*
 * Shows the details gathered for a Bluetooth Hi selection. On navigation it takes a
 * BluetoothHiSelectionDetails payload and exposes its name as a headline, its monaural flag and
 * its per-device details for binding.
 */
using System.Collections.Generic;
using Telravio.Core.MVVM;
using Telravio.Core.Navigation;
using GalneNix.Models.Bluetooth;

namespace GalneNix.ViewModels.Debugging
{
    public class DebugBluetoothHiDetailsViewModel : PropertyChangedHandlerBase, INavigateable
    {
        
        private static readonly string _headlineTemplate = "Details for Hi selection: {0}";
        
        private string _headline;
        private IEnumerable<BluetoothHiDetails> _hisInSelection;
        private bool _isMonaural;

        public string Headline
        {
            get { return _headline; }
            set { SetValue(ref _headline, value); }
        }

        public IEnumerable<BluetoothHiDetails> HisInSelection
        {
            get { return _hisInSelection; }
            set {SetValue(ref _hisInSelection, value); }
        }

        public bool IsMonaural
        {
            get { return _isMonaural; }
            set { SetValue(ref _isMonaural, value); }
        }

        public void NavigatedTo(BaseNavigationArgs arg)
        {
            // A payload of another type, or a null payload, is ignored, and the properties keep
            // their previous values.
            if (!(arg.Payload is BluetoothHiSelectionDetails))
            {
                return;
            }
            var hiSelectionDetails = (BluetoothHiSelectionDetails) arg.Payload;
            // For a selection named Left pair, the headline reads Details for Hi selection: Left
            // pair.
            Headline = string.Format(_headlineTemplate, hiSelectionDetails.Name);
            IsMonaural = hiSelectionDetails.IsMonaural;
            HisInSelection = hiSelectionDetails.HiDetailsInSelection;
        }

        public void NavigateFrom(BaseNavigationArgs arg)
        {
        }
    }
}
