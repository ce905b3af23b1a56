/*
 * Defines an internal attribute type that carries no data and has only a parameterless
 * constructor.
 */
using System;

namespace System.Diagnostics.Contracts
{
	class ContractDeclarativeAssemblyAttribute : Attribute
	{
		public ContractDeclarativeAssemblyAttribute ()
		{
		}
	}
}
