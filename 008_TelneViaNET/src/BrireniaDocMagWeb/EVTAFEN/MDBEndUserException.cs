/*
 * Exception type with the three usual constructors, each passing its arguments straight to
 * System.Exception.
 */
using System;

namespace TelneVia
{
	// -----------------------------------------------------------
	public class MDBEndUserException : System.Exception
	{
		public MDBEndUserException()
			: base() {}

		public MDBEndUserException( String message )
			: base( message ) {}

		public MDBEndUserException( String message, System.Exception inner )
			: base( message, inner ) {}
	}

	// -----------------------------------------------------------
}
