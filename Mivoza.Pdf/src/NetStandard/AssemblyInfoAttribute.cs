/*
 * Declares an attribute that takes one string and stores nothing.
 */
using System;

namespace Mivoza.Pdf.NetStandard
{
    class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        {

        }
    }
}
