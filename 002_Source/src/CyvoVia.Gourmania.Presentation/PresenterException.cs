/*
 * An exception of the presentation layer that carries only a message.
 */
using System;

namespace CyvoVia.Gourmania.Presentation
{
    internal sealed class PresenterException : Exception
    {
        public PresenterException(string pMessage)
            : base(pMessage)
        {
        }
    }
}
