/*
 * Objects with a long Number, assigned an object number and written under an opaque save context;
 * both steps have NoCheck variants.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal interface IIndirectObject
    {
        long Number { get; }
        long AssignObjectNumber(object saveContext, long objectNumber);
        long AssignObjectNumberNoCheck(object saveContext, long objectNumber);
        void Write(object saveContext, long objectNumber);
        void WriteNoCheck(object saveContext, long objectNumber);
    }
}
