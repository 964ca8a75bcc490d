// Stand-in for Mono's AOT.MonoPInvokeCallbackAttribute (outside code): marks a static method that
// native code calls back; .NET needs no such mark, so it only names the delegate type.
using System;

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; private set; }
    }
}
