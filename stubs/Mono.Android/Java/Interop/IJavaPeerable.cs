// Stand-in for Java.Interop (Android host): marker interface of Java peers.
namespace Java.Interop
{
    public interface IJavaPeerable
    {
    }
}
