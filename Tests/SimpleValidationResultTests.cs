/*
 * Checks that a SimpleValidationResult returns its constructor message unchanged through the
 * IValidationResult Message property.
 */
using Caliburn.MVP.Models;
using Xunit;

namespace Tests {
    public class SimpleValidationResultTests {
        [Fact]
        public void MessageIsReadBackThroughTheInterface() {
            IValidationResult result = new SimpleValidationResult("Name is required");
            Assert.Equal("Name is required", result.Message);
        }
    }
}
