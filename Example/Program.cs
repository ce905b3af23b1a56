using System;
using Caliburn.MVP.Models;

namespace Example {
    /// <summary>
    /// Prints the message of a validation result made of each command-line argument, one a line.
    /// </summary>
    public static class Program {
        public static void Main(string[] args) {
            foreach (string arg in args) {
                IValidationResult result = new SimpleValidationResult(arg);
                Console.WriteLine(result.Message);
            }
        }
    }
}
