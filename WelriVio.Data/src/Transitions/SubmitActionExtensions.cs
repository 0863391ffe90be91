/*
 * Maps Insert, Delete and Update submit actions to the matching operation types. None, or any
 * other value, throws NotSupportedException.
 */
using System;

namespace WelriVio.Data.Transitions
{
	/// <exclude/>
	static class SubmitActionExtensions
	{
		public static OperationType ToOperationType(this SubmitAction action)
		{
			switch (action)
			{
				case SubmitAction.Delete:
					return OperationType.Delete;
				case SubmitAction.Insert:
					return OperationType.Insert;
				case SubmitAction.Update:
					return OperationType.Update;
				default:
					throw new NotSupportedException("Unsupported SubmitAction");
			}
		}
	}
}
