/*
 * Carries three strings about an object for a route action; unlike most argument types here, it
 * does not derive from EventArgs.
 */
using System;

namespace Weltador.Mobile.MWorkOrder.Events.EventArguments
{
    public class RouteActionChangedEventArgs
    {
        public String MchCode { get; private set; }

        public String MchCodeContract { get; private set; }

        public String MchName { get; private set; }

        /// <summary>
        /// The parameterless constructor leaves all three properties null, and the private setters
        /// keep them that way.
        /// </summary>
        public RouteActionChangedEventArgs() { }

        public RouteActionChangedEventArgs(String mchCode, String mchCodeContract, String mchName)
        {
            this.MchCode = mchCode;
            this.MchCodeContract = mchCodeContract;
            this.MchName = mchName;
        }
    }
}
