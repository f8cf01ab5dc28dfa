/*
 * Base class for objects that raise PropertyChanged when a backing field changes, with switches
 * that silence notifications for everything or for named properties. SetValue assigns the field
 * and reports through NotifyPropertyChange. NotifyPropertyChange drops the event when nobody
 * listens, when the name is empty, when global silence is on, or when that name is silenced.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Telravio.Core.Logging;

namespace Telravio.Core.MVVM
{
	public abstract class PropertyChangedHandlerBase : INotifyPropertyChanged
	{
		private HashSet<string> _silentProperties = new HashSet<string>();
		private bool _silentMode;

		public event PropertyChangedEventHandler PropertyChanged;

		protected bool SetValue<TValue>(ref TValue property, TValue value,
			[CallerMemberName] string propertyName = null)
		{
			// Compares with object.Equals, so equal values or two nulls leave the field untouched
			// and raise nothing; the return value tells the caller whether anything changed.
			if (Equals(property, value))
			{
				return false;
			}

			property = value;
			NotifyPropertyChange(propertyName);

			return true;
		}

		protected void NotifyPropertyChange([CallerMemberName] string propertyName = null)
		{
			if (PropertyChanged == null)
			{
				return;
			}
			if (string.IsNullOrEmpty(propertyName))
			{
				return;
			}
			// The global switch and the per-property set are independent: EnableNotifications
			// leaves individually silenced names silent.
			if (_silentMode)
			{
				return;
			}
			if (_silentProperties.Contains(propertyName))
			{
				return;
			}

			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		public void SuppressNotifications()
		{
			_silentMode = true;
		}

		/// <summary>
		/// A duplicate suppress, or an enable for a name that was never suppressed, only logs a
		/// warning. Calls therefore do not nest: one enable undoes any number of suppress calls for
		/// that name.
		/// </summary>
		public void SuppressNotificationsForProperty(string nameOfProperty)
		{
			if (_silentProperties.Contains(nameOfProperty))
			{
				Log.Warning("Already silented the property: " + nameOfProperty);
				return;
			}
			_silentProperties.Add(nameOfProperty);
		}

		public void EnableNotifications()
		{
			_silentMode = false;
		}

		public void EnableNotificationsForProperty(string nameOfProperty)
		{
			if (!_silentProperties.Contains(nameOfProperty))
			{
				Log.Warning("Property was not silented yet: " + nameOfProperty);
				return;
			}
			_silentProperties.Remove(nameOfProperty);
		}
	}
}
