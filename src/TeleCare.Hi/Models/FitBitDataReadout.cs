/*
 * Bundles the packages read from one side with the id of the active program info that triggered
 * the readout.
 */
using System;
using System.Collections.Generic;
using TeleCare.Hi.Ble.Models;
using TeleCare.Hi.Core.Types;

namespace TeleCare.Hi.Models
{
    public struct FitBitDataReadout
    {
        public IEnumerable<Fb4HPackage> Packages { get; private set; }
        public EnumSide HiSide { get; private set; }
        public Guid ActiveProgramInfoWhichTriggeredReadoutId { get; private set; }
        public Guid ReadoutId { get; private set; }

        public FitBitDataReadout(IEnumerable<Fb4HPackage> packages, Guid idOfActiveProgramInfoWhichTriggeredReadout, EnumSide hiSide) : this()
        {
            // The sequence is stored as given. A lazy enumerable is not materialized, so it runs
            // again on each enumeration.
            Packages = packages;
            ActiveProgramInfoWhichTriggeredReadoutId = idOfActiveProgramInfoWhichTriggeredReadout;
            // Each constructed readout gets a fresh id, while default(FitBitDataReadout) keeps
            // Guid.Empty.
            ReadoutId = Guid.NewGuid();
            HiSide = hiSide;
        }
    }
}
