/*
 * Maps one organization and site entry of a workflow configuration as a RowBase-derived table row
 * with four columns. Each column is held in a private field whose setter calls SetProperty only
 * when the value changes. The unique index spans ConfigurationOrgSiteSeq and ConfigurationSeq
 * together, so several rows may share a ConfigurationSeq as long as their ConfigurationOrgSiteSeq
 * differs.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using WelriVio.Data;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Data
{
	[Table]
	[Index(Name = "ix_mobile_workflow_org_site", Columns = "ConfigurationOrgSiteSeq, ConfigurationSeq", Unique = true)]
	public class MobileWorkflowOrgSiteRow : RowBase
	{
        private long _configurationOrgSiteSeq;
        private long _configurationSeq;
        private string _organizationId;
        private string _site;

        public MobileWorkflowOrgSiteRow()
        {
        }

        [Column(Storage = "_configurationOrgSiteSeq")]
        public long ConfigurationOrgSiteSeq
        {
            get { return _configurationOrgSiteSeq; }
            set
            {
                // Both sequence columns are plain long starting at 0, so assigning 0 on a new row
                // skips SetProperty. As index keys, ConfigurationOrgSiteSeq 3 with
                // ConfigurationSeq 7 and 4 with 7 are distinct.
                if (_configurationOrgSiteSeq != value)
                {
                    SetProperty(ref _configurationOrgSiteSeq, value, "ConfigurationOrgSiteSeq");
                }
            }
        }

        [Column(Storage = "_configurationSeq")]
        public long ConfigurationSeq
        {
            get { return _configurationSeq; }
            set
            {
                if (_configurationSeq != value)
                {
                    SetProperty(ref _configurationSeq, value, "ConfigurationSeq");
                }
            }
        }

        [Column(Storage = "_organizationId")]
        public string OrganizationId
        {
            get { return _organizationId; }
            set
            {
                if (_organizationId != value)
                {
                    SetProperty(ref _organizationId, value, "OrganizationId");
                }
            }
        }

        [Column(Storage = "_site")]
        public string Site
        {
            get { return _site; }
            set
            {
                if (_site != value)
                {
                    SetProperty(ref _site, value, "Site");
                }
            }
        }
	}
}
