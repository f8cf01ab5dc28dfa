/*
 * Init starts it; the change handler is a settable property, not an event.
 */
using System;
using GalneNix.Models;

namespace GalneNix.Services
{
    public interface IAdjustService
    {
        EventHandler<AdjustAttribution> AdjustAttributionChanged { get; set; }

        void Init();
    }
}
