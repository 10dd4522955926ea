/*
 * Exception type whose only constructor takes no arguments, so it carries no message of its own.
 */
using System;

namespace DiabloTools {
	public class WriteValueException : Exception {
		public WriteValueException() {
		}
	}
}
