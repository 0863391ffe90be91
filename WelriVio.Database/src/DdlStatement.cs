/*
 * Runs a sequence of DDL strings one after another on a single command and does nothing when the
 * sequence is null.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using WelriVio.Utility;

namespace WelriVio.Database
{
	public static class DdlStatement
	{
		[SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1108:BlockStatementsMustNotContainEmbeddedComments", Justification = "Reviewed. Suppression is OK here.")]
		public static void Execute(DbCommand command, IEnumerable<string> ddls)
		{
			// ddls may be null, if not null do processing
			if (ddls != null)
			{
				// Cleared once, so every statement runs with no parameters.
				command.Parameters.Clear();
				foreach (string sql in ddls)
				{
					command.CommandText = sql;
					command.ExecuteNonQuery();
				}
			}
		}
	}
}
