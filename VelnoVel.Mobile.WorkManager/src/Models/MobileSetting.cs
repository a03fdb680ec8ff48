/*
 * Single stored setting row tied to a server connection by ServerConnectionId, with Path, Type and
 * Value all kept as strings through SetProperty.
 */
using System;
using VelnoVel.Mobile.Core.Models;
using SQLite;

namespace VelnoVel.Mobile.WorkManager.Models
{
	public class MobileSetting : Entity
	{
		private int _serverConnectionId;
		private string _path;
		private string _type;
		private string _value;

		public int ServerConnectionId
		{
			get => _serverConnectionId;
			set => SetProperty(ref _serverConnectionId, value);
		}

		public string Path
		{
			get => _path;
			set => SetProperty(ref _path, value);
		}

		public string Type
		{
			get => _type;
			set => SetProperty(ref _type, value);
		}

		/// <summary>
		/// Kept as text, and nothing here converts it according to Type.
		/// </summary>
		public string Value
		{
			get => _value;
			set => SetProperty(ref _value, value);
		}
	}
}
