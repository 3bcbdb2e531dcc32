/*
 * Extends System.Timers.Timer so a timer can carry one SECS message and one tag object, which
 * callers store and read back through the get/set pairs. Dispose lets the base timer release its
 * resources first, then clears both references.
 */
using System.Timers;

namespace SecsDriverTimers
{
    internal class SecsMessageTimer : Timer
    {
        private object tag;

        private WELVOBEX.Framework.BasisSECSDriver.Data.SECSMessage message;
        internal SecsMessageTimer()
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            this.message = null;
            this.tag = null;
        }

        /// <summary>
        /// Interval is in milliseconds; System.Timers.Timer throws ArgumentException for zero or
        /// negative values.
        /// </summary>
        internal SecsMessageTimer(int interval)
        {
            this.Interval = interval;
        }

        internal WELVOBEX.Framework.BasisSECSDriver.Data.SECSMessage GetMessage()
        {
            return this.message;
        }

        internal void SetMessage(WELVOBEX.Framework.BasisSECSDriver.Data.SECSMessage message)
        {
            this.message = message;
        }

        internal object GetTag()
        {
            return this.tag;
        }

        internal void SetTag(object tag)
        {
            this.tag = tag;
        }

    }
}
