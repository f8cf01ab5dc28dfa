/*
 * Carries an ActivityIndicationState through an EventArgs-based event; the state is fixed at
 * construction.
 */
using System;

namespace GalneNix.Services
{
    public class ActivityIndicationStateArgs : EventArgs
    {
        public ActivityIndicationStateArgs(ActivityIndicationState state)
        {
            State = state;
        }

        public ActivityIndicationState State { get; private set; }
    }
}
