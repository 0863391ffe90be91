using System.Collections.Generic;

namespace Weltador.Mobile.MWorkOrder.Win.Views.EiDetails
{
    /// <summary>
    /// Places close enough at one zoom level to share a single map icon.
    /// </summary>
    public class Cluster
    {
        public PlaceLocation Location { get; set; }
        public List<PlaceInfo> Places { get; } = new List<PlaceInfo>();
    }
}
