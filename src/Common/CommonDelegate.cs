/*
 * Delegate signatures for parameterless callbacks, float-argument events, boolean break checks and
 * object-array invocations returning an object.
 */
using System;

namespace CommonScripts.Common
{
	public delegate void Execute();

	/// <summary>
	/// 委托
	/// </summary>
	public delegate void CDClockEvent(float t);
    public delegate bool BreakIt();

	public delegate Object FastInvokeHandler(Object target, Object[] paramters);
}
