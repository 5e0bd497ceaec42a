// Stand-in for the enum text attribute of the repository wrapper
// (Belveza.Runtime.Wrappers.ELOIndexServerBS.Defines): the text a member of an enum stands for.
using System;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Defines
{
    [AttributeUsage(AttributeTargets.Field)]
    public class StringValueAttribute : Attribute
    {
        public StringValueAttribute(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}
