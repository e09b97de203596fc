/*
 * Declares a delegate type for callbacks that take no arguments and return nothing.
 */
namespace IceDelegates
{
    public delegate void VOID_NON_PARAMS_FUNC();
}
