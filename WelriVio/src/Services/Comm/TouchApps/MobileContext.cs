/*
 * Carries a device id and an app name as data contract members; its ResourceName throws
 * NotSupportedException, so it can't address a resource.
 */
using System;
using System.Runtime.Serialization;
using Weltador.Cloud.Client.Entities;

namespace WelriVio.Services.Comm.TouchApps
{
    public class MobileContext : AppResource
    {
        [DataMember]
        public string DeviceId { get; set; }

        [DataMember]
        public string AppName { get; set; }

        public override string ResourceName
        {
            get { throw new NotSupportedException(); }
        }
    }
}
