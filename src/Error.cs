namespace Belledex
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// An error reported by the native SDK, with the error that caused it, if any.
    /// </summary>
    public class Error
    {
        private readonly int _code;
        private readonly string _domain;
        private readonly string _message;
        private readonly Error _underlyingError;

        /// <summary>
        /// Reads errorCount records from errorData; each next record is the underlying error of the one before.
        /// </summary>
        internal Error( int errorCount, IntPtr errorData )
        {
            var record = Marshal.PtrToStructure<MarshalError>( errorData );
            _code = record.Code;
            _domain = record.Domain;
            _message = record.Message;
            if ( errorCount > 1 )
            {
                _underlyingError = new Error( errorCount - 1, errorData + Marshal.SizeOf<MarshalError>() );
            }
        }

        /// <summary>
        /// The error code, unique within its domain.
        /// </summary>
        public int Code { get { return _code; } }

        /// <summary>
        /// The part of the SDK the error comes from.
        /// </summary>
        public string Domain { get { return _domain; } }

        public string Message { get { return _message; } }

        /// <summary>
        /// The error that caused this one, or null.
        /// </summary>
        public Error UnderlyingError { get { return _underlyingError; } }
    }
}
