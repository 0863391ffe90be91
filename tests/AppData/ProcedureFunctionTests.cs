using System;
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json.Linq;
using WelriVio.AppData.Execution;
using WelriVio.AppData.Execution.Procedures;
using WelriVio.AppData.Expressions;
using WelriVio.AppData.Model;
using WelriVio.Database;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.Metadata.Navigation;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.AppData
{
    public class ProcedureFunctionTests
    {
        private readonly ExpressionRunner _runner = new ExpressionRunner(null);

        /// <summary>
        /// A procedure run with a text list Items, a text Name and a timestamp Start.
        /// </summary>
        private ProcedureContext NewRun()
        {
            var cpi = new CpiMetadata { Clients = new CpiClientMetadata[0] };
            var metadata = ClientMetadata.Create(cpi, new NavigationData(null, cpi));
            var root = new ProcedureContext("Orders", metadata, _runner, new NoDatabase(), CancellationToken.None);
            var proc = new CpiProc
            {
                Name = "Test",
                Type = ProcedureType.Utility,
                Parameters = new[]
                {
                    new CpiParam { Name = "Items", DataType = CpiDataType.Text, IsCollection = true },
                    new CpiParam { Name = "Name", DataType = CpiDataType.Text },
                    new CpiParam { Name = "Start", DataType = CpiDataType.Timestamp }
                }
            };
            return root.CreateSubContext(proc, new Dictionary<string, object>
            {
                ["Name"] = "  pump 12  ",
                ["Start"] = new DateTime(2024, 1, 31, 22, 0, 0)
            });
        }

        private object Call(ProcedureContext run, string method, params object[] args)
        {
            var rule = new JObject { [method] = new JArray(args) };
            return _runner.Run(new CpiExpression { JsonLogic = rule }, run);
        }

        [Fact]
        public void StringFunctionsWorkOnTheText()
        {
            var run = NewRun();

            Assert.Equal("pump 12", Call(run, "String.Trim", "${Name}"));
            Assert.Equal("  PUMP 12  ", Call(run, "String.ToUpper", "${Name}"));
            Assert.Equal("bcd", Call(run, "String.SubStringLength", "abcdef", 2, 4));
            Assert.Equal("a-b", Call(run, "String.RegexReplace", "a1b", "[0-9]", "-"));
            Assert.Equal(true, Call(run, "String.Like", "Pump 12", "pu%2"));
            Assert.Null(Call(run, "String.Length", null));
        }

        [Fact]
        public void DateFunctionsComputeFromTimestamps()
        {
            var run = NewRun();

            Assert.Equal(new DateTime(2024, 2, 29, 22, 0, 0), Call(run, "DateTime.AddMonths", "${Start}", 1));
            Assert.Equal(new DateTime(2024, 2, 2, 10, 0, 0), Call(run, "DateTime.AddDays", "${Start}", 1.5));
            Assert.Equal(1.5, Call(run, "DateTime.DifferenceInDays", "${Start}", "2024-02-02T10:00:00"));
            Assert.Equal("2024-01-31 22:00", Call(run, "DateTime.ToFormattedString", "${Start}", "yyyy-MM-dd HH:mm"));
            Assert.Equal(new DateTime(2024, 1, 31), Call(run, "DateTime.Date", "${Start}"));
        }

        [Fact]
        public void ConvertFunctionsParseTextAndRejectBadInput()
        {
            var run = NewRun();

            Assert.Equal(42L, Call(run, "Convert.ToInteger", "42"));
            Assert.Equal(2.75, Call(run, "Convert.ToNumber", "2.75"));
            Assert.Equal(true, Call(run, "Convert.ToBoolean", "true"));
            Assert.Null(Call(run, "Convert.ToInteger", ""));
            Assert.Throws<ProcedureException>(() => Call(run, "Convert.ToInteger", "4.5"));
        }

        [Fact]
        public void ListFunctionsChangeTheListVariable()
        {
            var run = NewRun();

            Call(run, "List.Add", "${Items}", "a");
            Call(run, "List.Add", "${Items}", 7);
            Assert.Equal(2L, Call(run, "List.Count", "${Items}"));
            Assert.Equal("7", Call(run, "List.Get", "${Items}", 1));
            Assert.Equal(1, Call(run, "List.IndexOf", "${Items}", "7"));
            Assert.Equal(true, Call(run, "List.Remove", "${Items}", "a"));
            Assert.Equal(false, Call(run, "List.Remove", "${Items}", "a"));
            Assert.Equal(new object[] { "7" }, (IEnumerable<object>)run.GetValue("Items"));
            Assert.Throws<ProcedureException>(() => Call(run, "List.Add", "${Name}", "x"));
        }

        [Fact]
        public void TextExpressionsCallThePureFunctions()
        {
            var text = _runner.InterpolateString("#{String.ToUpper(Name)} #{Convert.ToInteger('41') + 1}", NewRun(), false);

            Assert.Equal("  PUMP 12   42", text);
        }

        private sealed class NoDatabase : IDataContextProvider
        {
            public FwDataContext CreateDataContext() => null;

            public IMetaModel GetMetaModel() => null;
        }
    }
}
