/*
 * Exception subclass passing a message straight to the base Exception.
 */
using System;

public class IntentionallyCausedException : Exception {
    public IntentionallyCausedException( string Message ) : base ( Message ) {}
}
