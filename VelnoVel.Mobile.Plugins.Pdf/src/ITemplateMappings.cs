/*
 * Turns one model object into the fields its template needs.
 */
using System.Collections.Generic;

namespace VelnoVel.Mobile.Plugins.Pdf
{
    public interface ITemplateMappings<T>
        where T : class
    {
        List<ITemplateField> Create(T model);
    }
}
