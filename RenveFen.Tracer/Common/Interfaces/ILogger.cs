// Part of the RenveFen tracer library: the logger interface of the level-named method tracing style.
using System;
using System.Runtime.CompilerServices;

namespace RenveFen.Tracer.Common.Interfaces
{
    /// <summary>Opens traced method scopes at a fixed trace level (1 coarse ... 3 fine); implemented by LoggerAdapter.</summary>
    public interface ILogger
    {
        IDisposable TraceMethodLevel1(params object[] args);
        IDisposable TraceMethodLevel2(params object[] args);
        IDisposable TraceMethodLevel3(params object[] args);
        IDisposable TraceMethodLevel1(object[] args = null, [CallerMemberName] string memberName = null);
        IDisposable TraceMethodLevel2(object[] args = null, [CallerMemberName] string memberName = null);
        IDisposable TraceMethodLevel3(object[] args = null, [CallerMemberName] string memberName = null);
    }
}
