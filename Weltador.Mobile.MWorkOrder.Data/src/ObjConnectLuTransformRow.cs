/*
 * Holds one mapping from a source name to a target name under a service name, with a nullable
 * Active flag, as a RowBase-derived table row. Each column lives in a private field, and its
 * setter calls SetProperty only when the new value differs. The unique index covers ServiceName,
 * SourceLuName and TargetLuName together, so a given source-target pair appears once per service
 * name.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using WelriVio.Data;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Data
{
	[Table]
	[Index(Name = "ix_obj_connect_lu_transform", Columns = "ServiceName, SourceLuName, TargetLuName", Unique = true)]
	public class ObjConnectLuTransformRow : RowBase
	{
        private Nullable<FndBoolean> _active;
        private string _serviceName;
        private string _sourceLuName;
        private string _targetLuName;

        public ObjConnectLuTransformRow()
        {
        }

        [Column(Storage = "_active")]
        public Nullable<FndBoolean> Active
        {
            get { return _active; }
            set
            {
                if (_active != value)
                {
                    SetProperty(ref _active, value, "Active");
                }
            }
        }

        /// <summary>
        /// Mandatory = true is declared on the three index columns but not on Active. The setter
        /// itself accepts null like any other value.
        /// </summary>
        [Column(Storage = "_serviceName", Mandatory = true)]
        public string ServiceName
        {
            get { return _serviceName; }
            set
            {
                if (_serviceName != value)
                {
                    SetProperty(ref _serviceName, value, "ServiceName");
                }
            }
        }

        [Column(Storage = "_sourceLuName", Mandatory = true)]
        public string SourceLuName
        {
            get { return _sourceLuName; }
            set
            {
                if (_sourceLuName != value)
                {
                    SetProperty(ref _sourceLuName, value, "SourceLuName");
                }
            }
        }

        [Column(Storage = "_targetLuName", Mandatory = true)]
        public string TargetLuName
        {
            get { return _targetLuName; }
            set
            {
                if (_targetLuName != value)
                {
                    SetProperty(ref _targetLuName, value, "TargetLuName");
                }
            }
        }
	}
}
