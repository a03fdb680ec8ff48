/*
 * Hands out named loggers and opens nested or key-value mapped log contexts, each returned as an
 * IDisposable.
 */
namespace VelnoVel.Core.Logging
{
    using System;

    public interface ILogProvider
    {
        ILogger GetLogger(string name);

        IDisposable OpenNestedContext(string message);

        IDisposable OpenMappedContext(string key, string value);
    }
}
