using System;
using Microsoft.Extensions.Configuration;

namespace RenveFen.Utilities.Configuration
{
    /// <summary>
    /// Creates the object to bind for an abstract or interface-typed property from its
    /// configuration section; null means no value.
    /// </summary>
    public delegate object ObjectFactory(Type type, IConfigurationSection section);
}
