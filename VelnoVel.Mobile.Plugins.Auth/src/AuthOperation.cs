#region Using Directives

using VelnoVel.Mobile.Core;

#endregion

namespace VelnoVel.Mobile.Plugins.Auth
{
	/// <summary>
	/// Wraps an AuthContext so it can be passed wherever an IOperationContext is expected; Data is
	/// fixed at construction.
	/// </summary>
	public class AuthOperation : IOperationContext<AuthContext>
	{
        public AuthOperation(AuthContext context)
        {
            Data = context;
        }

		#region IOperationContext<AuthContext> Members

		/// <summary>
		///   The authentication operation context data
		/// </summary>
		/// <value>The data.</value>
		public AuthContext Data { get; }

		#endregion
	}
}
