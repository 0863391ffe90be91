using System;
using System.Linq;
using System.Reflection;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Localisation;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Data
{
    public class DataRulesTests
    {
        [Theory]
        [InlineData(JtExecutionInstanceStates.Onroute, ExecutionInstanceState.OnRoute)]
        [InlineData(JtExecutionInstanceStates.Waitingatlocation, ExecutionInstanceState.WaitingAtLocation)]
        [InlineData(JtExecutionInstanceStates.Workstarted, ExecutionInstanceState.WorkStarted)]
        [InlineData(JtExecutionInstanceStates.Pendingcompletion, ExecutionInstanceState.PendingCompletion)]
        [InlineData(JtExecutionInstanceStates.Incompleted, ExecutionInstanceState.Incompleted)]
        [InlineData(JtExecutionInstanceStates.Cancelled, ExecutionInstanceState.Cancelled)]
        public void StoredStatesMapToTheStatesTheScreensShow(JtExecutionInstanceStates stored, ExecutionInstanceState shown)
        {
            Assert.Equal(shown, stored.ToExecutionInstanceState());
        }

        [Theory]
        [InlineData("DATE_OVER", WorkOrderFilter.Overdue)]
        [InlineData("PRIORITY_NO", WorkOrderFilter.PriorityNone)]
        [InlineData("STATE_WS", WorkOrderFilter.WorkStarted)]
        [InlineData("state_ws", null)]
        public void HomeOptionsMapToQuickFilters(string option, WorkOrderFilter? filter)
        {
            Assert.Equal(filter, option.FromStringValue());
        }

        [Fact]
        public void EveryLocalisedStringResolves()
        {
            var missing = typeof(Resources).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string) && string.IsNullOrEmpty((string)p.GetValue(null)))
                .Select(p => p.Name).ToArray();

            Assert.Empty(missing);
            // Names without an entry fall back to readable text instead of failing.
            Assert.False(string.IsNullOrEmpty(new LocalisedStrings().GetEntityDisplayName(typeof(JtTaskRow))));
            Assert.False(string.IsNullOrEmpty(new LocalisedStrings().GetEnumerationDisplayName(typeof(FndBoolean), FndBoolean.True)));
        }
    }
}
