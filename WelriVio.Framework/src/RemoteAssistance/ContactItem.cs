/*
 * Describes one remote-assistance contact built from string values, parsing each optional value
 * leniently.
 */
using System;

namespace WelriVio.Framework.RemoteAssistance
{
    public class ContactItem
    {
        public string Id { get; }
        public string FullName { get; }
        /// <summary>
        /// Unlike the other properties, ActiveUserCount and ContactTypeDb can still be changed
        /// after construction.
        /// </summary>
        public int ActiveUserCount { get; set; }
        public RemoteAssistContactType? ContactTypeDb { get; set; } = RemoteAssistContactType.User;
        public RemoteAssistAvailability? AvailabilityDb { get; } = RemoteAssistAvailability.Available;
        public int Ordinal { get; }
          

        /// <summary>
        /// Optional strings that are null or cannot be parsed keep the defaults: ContactTypeDb
        /// User, AvailabilityDb Available, and ActiveUserCount and Ordinal 0. For example, new
        /// ContactItem("7", "Name") is an available user with count 0.
        /// </summary>
        public ContactItem(string id, string fullName, string activeUserCount = null, string availability = null, string ordinal = null, string contactType = null)
        {
            Id = id;
            FullName = fullName;
            if (Enum.TryParse<RemoteAssistAvailability>(availability, out var newAvailability))
            {
                AvailabilityDb = newAvailability;
            }

            if (int.TryParse(activeUserCount, out var newCount))
            {
                ActiveUserCount = newCount;
            }

            if (int.TryParse(ordinal, out var newOrdinal))
            {
                Ordinal = newOrdinal;
            }
        

            if (Enum.TryParse<RemoteAssistContactType>(contactType, out var newContactType))
            {
                ContactTypeDb = newContactType;
            }
        }
    }
}
