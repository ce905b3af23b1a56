namespace Caliburn.MVP.Models {
    /// <summary>
    /// A validation result definition.
    /// </summary>
    public interface IValidationResult {
        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>The message.</value>
        string Message { get; }
    }
}
