/*
 * Tests the __ContractsRuntime checks by hooking Contract.ContractFailed through Capture, which
 * records each event raised and marks it handled when asked. A false condition must raise exactly
 * one event carrying its kind, condition and message, and execution must continue once the event
 * is handled. A true condition must raise nothing, and an unhandled failure must throw a
 * ContractException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Contract.ContractFailed is process-wide, so these tests run one at a time in one class.
	/// </summary>
	public class ContractsRuntimeTests
	{
		static List<ContractFailedEventArgs> Capture(Action check, bool handle)
		{
			var seen = new List<ContractFailedEventArgs>();
			EventHandler<ContractFailedEventArgs> handler = (sender, e) =>
			{
				seen.Add(e);
				if (handle)
					e.SetHandled();
			};
			Contract.ContractFailed += handler;
			try
			{
				check();
			}
			finally
			{
				// Unsubscribing in finally keeps this handler from seeing later tests' failures,
				// even when check throws as in the unhandled case.
				Contract.ContractFailed -= handler;
			}
			return seen;
		}

		[Fact]
		public void EachFalseCheckIsReportedWithItsKindAndHandledGoesOn()
		{
			var checks = new Dictionary<ContractFailureKind, Action<bool, string, string>>
			{
				{ ContractFailureKind.Assert, __ContractsRuntime.Assert },
				{ ContractFailureKind.Assume, __ContractsRuntime.Assume },
				{ ContractFailureKind.Precondition, __ContractsRuntime.Requires },
				{ ContractFailureKind.Postcondition, __ContractsRuntime.Ensures },
			};
			foreach (var check in checks)
			{
				bool wentOn = false;
				var seen = Capture(() => { check.Value(false, "value is wrong", "x > 0"); wentOn = true; }, true);

				var e = Assert.Single(seen);
				Assert.Equal(check.Key, e.FailureKind);
				Assert.Equal("x > 0", e.Condition);
				Assert.Contains("value is wrong", e.Message);
				// wentOn is set only after the call returns, so it shows the failed check let
				// execution continue.
				Assert.True(wentOn);
			}
		}

		[Fact]
		public void TrueConditionReportsNothing()
		{
			Assert.Empty(Capture(() => __ContractsRuntime.Requires(true, "unused", "x > 0"), true));
		}

		[Fact]
		public void UnhandledFailureThrows()
		{
			var ex = Record.Exception(() => Capture(() => __ContractsRuntime.Assert(false, null, "x > 0"), false));
			Assert.NotNull(ex);
			Assert.Equal("ContractException", ex.GetType().Name);
		}
	}
}
