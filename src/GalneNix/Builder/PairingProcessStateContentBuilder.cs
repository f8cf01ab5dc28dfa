/*
 * Build takes no input and returns default of PairingProcessStateContent<TSelected>, which is null
 * for a reference type.
 */
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class PairingProcessStateContentBuilder<TSelected> 
    {
        public PairingProcessStateContent<TSelected> Build()
        {
            return default(PairingProcessStateContent<TSelected>);
        }
    }
}
