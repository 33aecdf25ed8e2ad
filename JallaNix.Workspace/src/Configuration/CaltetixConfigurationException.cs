using System;

namespace JallaNix.Workspace.Configuration
{
    /// <summary>
    /// A specialized exception intended to carry an error message
    /// to the application layer in the event that a problem ocurs while
    /// attempting to accessing Caltetix configuration.
    /// </summary>
    public class CaltetixConfigurationException : Exception
    {
        public CaltetixConfigurationException(String errorMessage)
            : base(errorMessage) { }
    }
}
