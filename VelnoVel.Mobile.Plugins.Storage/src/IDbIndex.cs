using System.Collections.Generic;
using System.Linq.Expressions;

namespace VelnoVel.Mobile.Plugins.Storage
{
    /// <summary>
    /// Describes an index that may span several columns.
    /// </summary>
    public interface IDbIndex
    {
        string Name { get; }

        /// <summary>
        /// The name of the column to be applied to the index.
        /// </summary>
        List<string> ColumnNames { get; }

        /// <summary>
        /// Whether duplicate values are allowed.
        /// </summary>
        DbIndexStyle Style { get; }
    }
}
