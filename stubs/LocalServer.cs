// Stand-in for the COM local server that serves driver classes to clients: a host program that
// can't run here, since Mono has no COM. Its served classes' base class and display name only.
using System;

namespace ASCOM.HSFW_ASCOM_Driver
{
    public class ReferenceCountedObjectBase
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServedClassNameAttribute : Attribute
    {
        public ServedClassNameAttribute(string servedClassName)
        {
            DisplayName = servedClassName;
        }

        public string DisplayName { get; }
    }
}
