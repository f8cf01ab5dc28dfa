/*
 * Argument struct carrying the SelectChannelId of the channel to select.
 */
using GalneNix.Device.Tests;

namespace GalneNix.Device.Pairing
{
    public struct SelectChannelArgs
    {
        public SelectChannelId Id { get; set; }
    }
}
