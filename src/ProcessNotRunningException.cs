/*
 * Exception type whose only constructor takes no arguments, so it has no message of its own.
 */
using System;

namespace DiabloTools {
	public class ProcessNotRunningException : Exception {
		public ProcessNotRunningException() {
		}
	}
}
