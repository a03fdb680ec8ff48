using System;

namespace VelnoVel.Core.Validations
{
    /// <summary>
    /// Thrown by the strict validation methods; carries the failed run's results.
    /// </summary>
    public class ValidationException : Exception
    {
        public ValidationException(Notification results) : base(results.ToString())
        {
            Results = results;
        }

        public Notification Results { get; private set; }
    }
}
