/*
 * Thrown on a failed memory read; FormTurn's timer catches it and keeps its old values.
 */
using System;

namespace DiabloTools {
	public class ReadValueException : Exception {
		public ReadValueException() {
		}
	}
}
