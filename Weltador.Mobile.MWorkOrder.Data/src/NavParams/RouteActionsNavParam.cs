/*
 * Carries the state of a route-action screen: the work order and round action, the machine
 * concerned, position and count figures, and flags that allow adding work orders, viewing or
 * adding pictures and viewing measurements. Four factories fill different subsets: one from
 * work-order counts, one from a full route action, and two that point at a single route action by
 * row id or by machine. Equals compares a fixed subset of these fields, so fields outside it do
 * not affect equality.
 */
using System.Runtime.Serialization;
using WelriVio.UI;

namespace Weltador.Mobile.MWorkOrder.Data.NavParams
{
    [DataContract]
    public class RouteActionsNavParam : NavigationParameter<RouteActionsNavParam>
    {
        [DataMember]
        public long WoNo { get; private set; }
        /// <summary>
        /// Set only by FromObject, from its rank argument.
        /// </summary>
        [DataMember]
        public int Rank { get; private set; }
        [DataMember]
        public int TotalCount { get; private set; }
        /// <summary>
        /// Set only by FromWoSpecs, and left out of Equals.
        /// </summary>
        [DataMember]
        public int CompletedCount { get; private set; }
        [DataMember]
        public long RoundActionSeq { get; private set; }
        [DataMember]
        public string MchCode { get; private set; }
        [DataMember]
        public string MchContract { get; private set; }
        /// <summary>
        /// Set only by FromRouteAction with a row id; it stays null otherwise and is left out of
        /// Equals.
        /// </summary>
        [DataMember]
        public long? RouteActionRowID { get; private set; }
        [DataMember]
        public bool CanAddnewWorkOrder { get; private set; }
        [DataMember]
        public bool CanNavigateToPictures { get; private set; }
        [DataMember]
        public bool CanAddNewPictures { get; private set; }
        [DataMember]
        public bool RouteActionCanNavigateToMeasures { get; private set; }

        public RouteActionsNavParam()
        {
        }

        /// <summary>
        /// No machine or round action is set; Rank stays 0 and RouteActionCanNavigateToMeasures
        /// stays false.
        /// </summary>
        public static RouteActionsNavParam FromWoSpecs(
            long selectedWoNo,
            int completedCount,
            int totalCount,
            bool canAddnewWorkOrder,
            bool canNavigateToPictures,
            bool canAddnewPictures)
        {
            return new RouteActionsNavParam()
            {
                WoNo = selectedWoNo,
                TotalCount = totalCount,
                CompletedCount = completedCount,
                CanAddnewWorkOrder = canAddnewWorkOrder,
                CanNavigateToPictures = canNavigateToPictures,
                CanAddNewPictures = canAddnewPictures
            };
        }

        /// <summary>
        /// The count argument becomes TotalCount and CompletedCount stays 0; for example, rank 2
        /// and count 5 give Rank 2 and TotalCount 5.
        /// </summary>
        public static RouteActionsNavParam FromObject(
            long woNo,
            long roundActionSeq,
            string mchCode,
            string mchContract,
            bool canAddnewWorkOrder,
            bool canNavigateToPictures,
            bool canAddnewPictures,
            bool routeActionCanNavigateToMeasures,
            int rank,
            int count)
        {
            return new RouteActionsNavParam()
            {
                WoNo = woNo,
                RoundActionSeq = roundActionSeq,
                MchCode = mchCode,
                MchContract = mchContract,
                CanAddnewWorkOrder = canAddnewWorkOrder,
                CanNavigateToPictures = canNavigateToPictures,
                CanAddNewPictures = canAddnewPictures,
                RouteActionCanNavigateToMeasures = routeActionCanNavigateToMeasures,
                Rank = rank,
                TotalCount = count
            };
        }

        /// <summary>
        /// Only the work order and row id are set; every flag stays false.
        /// </summary>
        public static RouteActionsNavParam FromRouteAction(long woNo, long routeActionRowID)
        {
            return new RouteActionsNavParam()
            {
                WoNo = woNo,
                RouteActionRowID = routeActionRowID
            };
        }

        /// <summary>
        /// Only the work order and machine are set; RoundActionSeq stays 0.
        /// </summary>
        public static RouteActionsNavParam FromRouteAction(long woNo, string mchCode, string mchContract)
        {
            return new RouteActionsNavParam()
            {
                WoNo = woNo,
                MchCode = mchCode,
                MchContract = mchContract
            };
        }

        /// <summary>
        /// Checks machine code and contract, round action, work order, the four flags, Rank and
        /// TotalCount, but not CompletedCount or RouteActionRowID. Strings compare by value, and
        /// two nulls match. For example, FromRouteAction(7, 100) equals FromRouteAction(7, 200),
        /// because only the row id differs.
        /// </summary>
        public override bool Equals(object obj)
        {
            var nextRouteActionState = obj as RouteActionsNavParam;
            if (nextRouteActionState == null)
            {
                return false;
            }
            if (nextRouteActionState.MchCode != this.MchCode)
            {
                return false;
            }

            if (nextRouteActionState.MchContract != this.MchContract)
            {
                return false;
            }

            if (nextRouteActionState.RoundActionSeq != this.RoundActionSeq)
            {
                return false;
            }

            if (nextRouteActionState.WoNo != this.WoNo)
            {
                return false;
            }

            if (nextRouteActionState.CanAddnewWorkOrder != this.CanAddnewWorkOrder)
            {
                return false;
            }

            if (nextRouteActionState.CanNavigateToPictures != this.CanNavigateToPictures)
            {
                return false;
            }

            if (nextRouteActionState.CanAddNewPictures != this.CanAddNewPictures)
            {
                return false;
            }

            if (nextRouteActionState.Rank != this.Rank)
            {
                return false;
            }

            if (nextRouteActionState.TotalCount != this.TotalCount)
            {
                return false;
            }

            if (nextRouteActionState.RouteActionCanNavigateToMeasures != this.RouteActionCanNavigateToMeasures)
            {
                return false;
            }

            return true;
        }
    }
}
