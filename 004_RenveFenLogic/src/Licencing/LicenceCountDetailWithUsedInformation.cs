using RenveFen.Framework.Model.Entities;
using System.Collections.Generic;
using RenveFen.Tracer.Serilog.Logger;

namespace RenveFen.Logic.Licencing;

/// <summary>
/// A licence count detail with information about why the licences are used.
/// </summary>
public class LicenceCountDetailWithUsedInformation : LicenceCountDetail
{
    /// <summary>
    /// This field holds the caller's list itself, not a copy. Later changes by the caller show up
    /// here.
    /// </summary>
    private readonly List<string> usedLicenceInformation;

    /// <summary>
    /// Initializes a new instance of the <see cref="LicenceCountDetailWithUsedInformation"/> class.
    /// </summary>
    /// <param name="name">
    /// The name.
    /// </param>
    /// <param name="totalLicenceCount">
    /// The total licence count.
    /// </param>
    /// <param name="usedLicenceCount">
    /// The used licence count.
    /// </param>
    /// <param name="usedLicenceInformation">
    /// Information about why the licence is used.
    /// </param>
    public LicenceCountDetailWithUsedInformation(string name, int totalLicenceCount, int usedLicenceCount, List<string> usedLicenceInformation)
    : base(name, totalLicenceCount, usedLicenceCount)
    {
        using var trace = Trace.Enter(this, name, totalLicenceCount, usedLicenceCount, usedLicenceInformation);
        this.usedLicenceInformation = usedLicenceInformation;
    }

    /// <summary>
    /// Gets information about why the licence is used. Usually this would be the name of users
    /// that have used the licence.
    /// </summary>
    public List<string> UsedLicenceInformation
    {
        get
        {
            using var trace = Trace.Enter(this);
            // The getter returns the same list instance, so anyone who reads it can change its
            // contents.
            return this.usedLicenceInformation;
        }
    }
}
