/*
 * Runtime checks for code contracts: Assert, Assume, Requires and Ensures each test a condition
 * and, when it is false, pass their own failure kind to ReportFailure, which raises the
 * contract-failed event and escalates only if no handler settled it.
 */
using System.Runtime.ConstrainedExecution;

namespace System.Diagnostics.Contracts
{
	internal static class __ContractsRuntime
	{
		/// <summary>
		/// ThreadStatic gives each thread its own copy of this counter, starting at zero.
		/// </summary>
		[ThreadStatic]
		internal static int insideContractEvaluation;

		internal static void ReportFailure(ContractFailureKind kind, string message, string conditionText, Exception inner)
		{
			// A null result means an event subscriber marked the failure handled, so execution
			// continues past the failed check.
			string userMessage = Contracts.Internal.ContractHelper.RaiseContractFailedEvent(kind, message, conditionText, inner);
			if (userMessage != null)
				Contracts.Internal.ContractHelper.TriggerFailure(kind, userMessage, message, conditionText, inner);
		}


		/// <summary>
		/// These attributes let the debugger step over the helper and declare that it may fail
		/// without corrupting state.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode, ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
		internal static void Assert(bool condition, string message, string conditionText)
		{
			if (!condition)
			{
				ReportFailure(ContractFailureKind.Assert, message, conditionText, null);
			}
		}

		[System.Diagnostics.DebuggerNonUserCode, ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
		internal static void Assume(bool condition, string message, string conditionText)
		{
			if (!condition)
			{
				ReportFailure(ContractFailureKind.Assume, message, conditionText, null);
			}
		}

		[System.Diagnostics.DebuggerNonUserCode, ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
		internal static void Requires(bool condition, string message, string conditionText)
		{
			if (!condition)
			{
				// Failed Requires checks are reported with the Precondition kind.
				ReportFailure(ContractFailureKind.Precondition, message, conditionText, null);
			}
		}

		[System.Diagnostics.DebuggerNonUserCode, ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
		internal static void Ensures(bool condition, string message, string conditionText)
		{
			if (!condition)
			{
				ReportFailure(ContractFailureKind.Postcondition, message, conditionText, null);
			}
		}
	}
}
