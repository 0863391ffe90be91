/*
 * Holds a work order number and row number and is marked Obsolete, so the compiler warns wherever
 * it is still used; FromObject sets both values.
 */
using System;
using System.Runtime.Serialization;
using WelriVio.UI;

namespace Weltador.Mobile.MWorkOrder.Data.NavParams
{
    [DataContract]
    [Obsolete]
    public class ExpensesNavParam : NavigationParameter<ObjectNavParam>
    {
        [DataMember]
        public long WoNo { get; private set; }
        [DataMember]
        public long RowNo { get; private set; }

        public ExpensesNavParam()
        {
        }

        public static ExpensesNavParam FromObject(long woNo, long rowNo)
        {
            return new ExpensesNavParam()
            {
                WoNo = woNo,
                RowNo = rowNo
            };
        }
    }
}
