/*
 * Pairs a document's server id with its optional version number, with no logic.
 */
using System;
using VelnoVel.Mobile.Core.Models;
using SQLite;

namespace VelnoVel.Mobile.WorkManager.Models
{
	public class SharedDocumentVersions
	{
		public long DocumentServerId { get; set; }

		public int? Version { get; set; }
	}
}
