/*
 * Exposes handlers for page push and pop events. Because these are settable properties, assigning
 * one replaces any handler already set.
 */
using System;

namespace Telravio.Core.Navigation
{
    public interface IPlatformNavigationEventProvider
    {
        EventHandler NavigationPushed { get; set; }
        EventHandler NavigationPopped { get; set; }
    }
}
