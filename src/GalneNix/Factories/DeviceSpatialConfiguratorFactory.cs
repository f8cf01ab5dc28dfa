/*
 * Translates between the app's spatial configuration status and the device's direction-plus-zoom
 * configurator, in both directions. The mapping depends on the app mode read from the foundation
 * configuration manager. In V2 mode the eleven front levels collapse onto five zoom values;
 * otherwise each front level has its own zoom. Status-to-device starts from a blank direction and
 * a zoom of -1 and changes only the part the status concerns. Device-to-status goes by direction
 * first and looks at the zoom only for a front direction.
 */
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.DBManager;
using GalneNix.Enums;
using GalneNix.Models;
using System;
using Telravio.Core.Logging;
using Autofac;
using GalneNix.Builder;

namespace GalneNix.Factories
{
	public class DeviceSpatialConfiguratorFactory
	{
		public static DeviceSpatialConfigurator MapSpatialConfiguratorStatus(SpatialConfigurationStatus status)
		{
			// default
			DeviceDirection direction = new DeviceDirectionBuilder().WithValue("").Build();
			// Zoom -1 remains for Back, Left, Right and Auto, and the blank direction remains for
			// every front level, because each case sets only one of the two.
			DeviceZoom zoom = new DeviceZoomBuilder().WithValue(-1).Build();

			#region determine direction and zoom
			// The app mode is read on every call, so a mode change takes effect on the next
			// mapping.
			var appMode = ResolveContainerObjects().AppMode;

			// Outside V2 mode, front level n maps to zoom n - 1, so Front05 gives zoom 4.
			if (appMode != EnumAppMode.AppModeV2)
			{
				switch (status)
				{
					case SpatialConfigurationStatus.Auto:
						direction = null;
						break;
					case SpatialConfigurationStatus.Back:
						direction = "BACK";
						break;
					case SpatialConfigurationStatus.Left:
						direction = "LEFT";
						break;
					case SpatialConfigurationStatus.Right:
						direction = "RIGHT";
						break;
					case SpatialConfigurationStatus.Front01:
						zoom = 0;
						break;
					case SpatialConfigurationStatus.Front02:
						zoom = 1;
						break;
					case SpatialConfigurationStatus.Front03:
						zoom = 2;
						break;
					case SpatialConfigurationStatus.Front04:
						zoom = 3;
						break;
					case SpatialConfigurationStatus.Front05:
						zoom = 4;
						break;
					case SpatialConfigurationStatus.Front06:
						zoom = 5;
						break;
					case SpatialConfigurationStatus.Front07:
						zoom = 6;
						break;
					case SpatialConfigurationStatus.Front08:
						zoom = 7;
						break;
					case SpatialConfigurationStatus.Front09:
						zoom = 8;
						break;
					case SpatialConfigurationStatus.Front10:
						zoom = 9;
						break;
					case SpatialConfigurationStatus.Front11:
						zoom = 10;
						break;
					default:
						// An unknown status is logged but not thrown, which leaves the default
						// direction and zoom in place.
						Log.Exception(new ArgumentOutOfRangeException(nameof(status), status, null));
						break;
				}
			}
			else
			{
				// V2 mode groups the front levels onto zoom 0, 3, 5, 8 and 10, so Front02, Front03
				// and Front04 all give zoom 3.
				switch (status)
				{
					case SpatialConfigurationStatus.Auto:
						direction = null;
						break;
					case SpatialConfigurationStatus.Back:
						direction = "BACK";
						break;
					case SpatialConfigurationStatus.Left:
						direction = "LEFT";
						break;
					case SpatialConfigurationStatus.Right:
						direction = "RIGHT";
						break;
					case SpatialConfigurationStatus.Front01:
						zoom = 0;
						break;
					case SpatialConfigurationStatus.Front02:
					case SpatialConfigurationStatus.Front03:
					case SpatialConfigurationStatus.Front04:
						zoom = 3;
						break;
					case SpatialConfigurationStatus.Front05:
					case SpatialConfigurationStatus.Front06:
						zoom = 5;
						break;
					case SpatialConfigurationStatus.Front07:
					case SpatialConfigurationStatus.Front08:
					case SpatialConfigurationStatus.Front09:
						zoom = 8;
						break;
					case SpatialConfigurationStatus.Front10:
					case SpatialConfigurationStatus.Front11:
						zoom = 10;
						break;
					default:
						Log.Exception(new ArgumentOutOfRangeException(nameof(status), status, null));
						break;
				}
			}
			#endregion

			return new DeviceSpatialConfiguratorBuilder().WithDirection(direction).WithZoom(zoom).Build();
		}

		/// <summary>
		/// Direction decides first. Only "FRONT" looks at the zoom, and null or any other
		/// direction, including the blank default, gives Auto.
		/// </summary>
		public static SpatialConfigurationStatus MapSpatialConfiguratorStatus(DeviceZoom zoom, string direction)
		{
			switch (direction)
			{
				case "BACK":
					return SpatialConfigurationStatus.Back;
				case "LEFT":
					return SpatialConfigurationStatus.Left;
				case "RIGHT":
					return SpatialConfigurationStatus.Right;
				case "FRONT":
					return GetStatusForZoom(zoom);
				case null:
					return SpatialConfigurationStatus.Auto;
				default:
					return SpatialConfigurationStatus.Auto;
			}
		}

		private static SpatialConfigurationStatus GetStatusForZoom(DeviceZoom zoom)
		{
			var appMode = ResolveContainerObjects().AppMode;

			// V2 mode uses the grouped mapping in GetStatusForZoomNew.
			if (appMode == EnumAppMode.AppModeV2)
				return GetStatusForZoomNew(zoom);

			// Zoom n maps back to front level n + 1, so zoom 4 gives Front05. Any zoom outside 0
			// to 10, such as the default -1, falls back to Front08.
			switch (zoom.Value)
			{
				case 0: return SpatialConfigurationStatus.Front01;
				case 1: return SpatialConfigurationStatus.Front02;
				case 2: return SpatialConfigurationStatus.Front03;
				case 3: return SpatialConfigurationStatus.Front04;
				case 4: return SpatialConfigurationStatus.Front05;
				case 5: return SpatialConfigurationStatus.Front06;
				case 6: return SpatialConfigurationStatus.Front07;
				case 7: return SpatialConfigurationStatus.Front08;
				case 8: return SpatialConfigurationStatus.Front09;
				case 9: return SpatialConfigurationStatus.Front10;
				case 10: return SpatialConfigurationStatus.Front11;
			}

			return SpatialConfigurationStatus.Front08;
		}

		/// <summary>
		/// Maps each V2 zoom value to a single front level, so zoom 3 produced from Front02 comes
		/// back as Front04, zoom 5 as Front06, zoom 8 as Front09 and zoom 10 as Front11. Values
		/// outside 0 to 10 fall back to Front08.
		/// </summary>
		private static SpatialConfigurationStatus GetStatusForZoomNew(DeviceZoom zoom)
		{
			switch (zoom.Value)
			{
				case 0: return SpatialConfigurationStatus.Front01;
				case 1:
				case 2:
				case 3: return SpatialConfigurationStatus.Front04;
				case 4:
				case 5:
				case 7: return SpatialConfigurationStatus.Front06;
				case 6:
				case 8: return SpatialConfigurationStatus.Front09;
				case 9:
				case 10: return SpatialConfigurationStatus.Front11;
			}

			return SpatialConfigurationStatus.Front08;
		}

		/// <summary>
		/// Resolves the configuration manager through a lifetime scope of
		/// AutofacContainer.IoCContainer each time it is called.
		/// </summary>
		private static IFoundationConfigurationManager ResolveContainerObjects()
		{
			IFoundationConfigurationManager configManager;

			using (var scope = AutofacContainer.IoCContainer.BeginLifetimeScope())
			{
				configManager = scope.Resolve<IFoundationConfigurationManager>();
			}

			return configManager;
		}
	}
}
