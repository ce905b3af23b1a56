namespace Caliburn.MVP.Models {
    /// <summary>
    /// A simple validation result definition that is only capable of storing a message.
    /// </summary>
    public class SimpleValidationResult : IValidationResult {
        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleValidationResult"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public SimpleValidationResult(string message) {
            // The message is stored as given, null or empty included; only this class can set it,
            // and nothing here changes it afterwards.
            Message = message;
        }

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message { get; private set; }
    }
}
