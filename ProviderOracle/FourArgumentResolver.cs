/// <summary>
/// Delegate taking three values plus a fourth by reference, which the callee may reassign.
/// </summary>
internal delegate TResult FourArgumentResolver<T1, T2, T3, T4, TResult>(T1 arg1, T2 arg2, T3 arg3, ref T4 arg4);
