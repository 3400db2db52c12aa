/*
 * Declares bool-returning delegates in the TryParse shape, taking zero to six inputs and handing
 * back a result through an out parameter, with the bool conventionally reporting success.
 */
namespace Dorrilia.CoreLib
{
    /// <summary>
    /// Only the argument count differs between these overloads; generic arity keeps the names
    /// apart.
    /// </summary>
    public delegate bool Try<        TResult>(out TResult result);
    public delegate bool Try<TArg1,  TResult>(TArg1 arg1, out TResult result);
    public delegate bool Try<TArg1, TArg2, TResult>(TArg1 arg1, TArg2 arg2, out TResult result);
    public delegate bool Try<TArg1, TArg2, TArg3, TResult>(TArg1 arg1, TArg2 arg2, TArg3 arg3, out TResult result);
    public delegate bool Try<TArg1, TArg2, TArg3, TArg4, TResult>(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, out TResult result);
    public delegate bool Try<TArg1, TArg2, TArg3, TArg4, TArg5, TResult>(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, TArg5 arg5, out TResult result);
    public delegate bool Try<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TResult>(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, TArg5 arg5, TArg6 arg6, out TResult result);
}
