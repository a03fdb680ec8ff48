/*
 * Flags enum whose only named value is rootCancel, 1; 0 has no name.
 */
using System;
namespace Mivoza.Pdf.NetStandard
{
    [System.Flags]
    internal enum EmulatorService
    {
        rootCancel = 1,
    }
}
