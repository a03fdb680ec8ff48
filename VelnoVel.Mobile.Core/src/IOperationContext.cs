namespace VelnoVel.Mobile.Core
{
	/// <summary>
	/// Read-only data carrier; out T makes it covariant, so an IOperationContext&lt;string&gt; fits
	/// an IOperationContext&lt;object&gt;.
	/// </summary>
	public interface IOperationContext<out T>
	{
		T Data { get; }
	}
}
