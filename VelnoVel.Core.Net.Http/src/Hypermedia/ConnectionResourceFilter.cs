/*
 * Picks, among a resource's child items, the one whose "Name" property equals the given connection
 * name, and returns that item's "Connection" link; it returns null when either is missing.
 */
namespace VelnoVel.Core.Net.Http.Hypermedia
{
	/// <summary>
	/// The connection resource filter helps you access connections
	/// of a resource by name: ConnectionA.ConnectionB.ConnectionC.
	/// </summary>
	public class ConnectionResourceFilter : IHypermediaResourceFilter
	{
		public ConnectionResourceFilter(string connectionName)
		{
			Check.ArgumentNotNullOrEmptyString(connectionName, "connectionName");

			_connectionName = connectionName;
		}

		#region IHypermediaResourceFilter Members

		public IHypermediaRef FindResourceReference(IHypermediaResource resource)
		{
			// Item uses SingleOrDefault, so two items with the same name throw rather than pick
			// one.
			var connectionItem = resource.Items.Item("Name", _connectionName);
			if (connectionItem != null)
				return connectionItem.Links.Rel("Connection");

			return null;
		}

		#endregion IHypermediaResourceFilter Members

		#region Private Members

		private readonly string _connectionName;

		#endregion Private Members
	}
}
