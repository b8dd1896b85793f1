/*
 * Exception for a failed initialisation call; the two-argument constructor keeps the HTTP code,
 * while the message-only one leaves Status at 0.
 */
using System;
using System.Net;

namespace BeltaVo
{
    class CannotReadInitUploadObjectException : Exception
    {
        public HttpStatusCode Status
        {
            get; 
            
        }

        public CannotReadInitUploadObjectException(HttpStatusCode status, string answer) : base(answer)
        {
            Status = status;
        }


        public CannotReadInitUploadObjectException(string Message) : base(Message)
        {

        }
    }
}
