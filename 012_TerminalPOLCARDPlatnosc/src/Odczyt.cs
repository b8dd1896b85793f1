/*
 * Declares a delegate with the standard sender and EventArgs event-handler signature.
 */
using System;

namespace Terminal_POLCARD_Platnosc
{
    public delegate void Odczyt(object oSender, EventArgs oEventArgs);
}
