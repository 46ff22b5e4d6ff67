using System;

namespace RenveFen.Logic
{
    /// <summary>
    /// Marks a logic method that the tax HP (group) screens call, e.g. GroupLogic.CreateGroupCTLXML.
    /// A marker only: it changes nothing in how the method runs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class UseInTaxHPAttribute : Attribute
    {
    }
}
