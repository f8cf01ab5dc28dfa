/*
 * Bundles a list of Fb4H packages with a Guid and an ear side, as settable properties.
 */
using BluetoothLE.Core.BusinessLayer.DataStructures;
using Foundation.Core.BusinessLayer.Configuration;
using System;
using System.Collections.Generic;

namespace GalneNix
{
	public class Fb4HEventArgs
	{
		public List<Fb4HPackage> packages { get; set; }
		public Guid Id { get; set; }
		public EnumEarSide earSide { get; set; }
	}
}
