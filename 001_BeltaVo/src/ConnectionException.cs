/*
 * Exception carrying a fixed message for failed exchanges with the server.
 */
using System;

namespace BeltaVo
{
    class ConnectionException : Exception
    {
        public ConnectionException() : base("Problem podczas łączenia z serwerem")
        {

        }
    }
}
