/*
 * Exception type that carries no message, inner exception or extra data.
 */
using System;
using System.Windows.Forms;

namespace WELVOBEX.Framework.BasisSECSDriver.Exceptions
{
    public class InvalidException : Exception
    {
        public InvalidException()
        {
        }
    }
}
