/*
 * Binds a configuration tree onto an object graph, extending the standard binder so that
 * properties and list elements declared as abstract classes or interfaces can be filled. Bind
 * first runs ConfigurationBinder.Bind, then walks the instance's reference-typed properties. For
 * abstract or interface types it asks the caller's ObjectFactory for an object through
 * CreateAndBindValueForAbstractPropertyTypeOrInterface, which binds that object by calling Bind
 * again, so the two methods recurse down the tree. Both methods log an exception's message before
 * rethrowing it.
 */
using Microsoft.Extensions.Configuration;
using Serilog;
using System;
using System.Collections;
using System.Reflection;


namespace RenveFen.Utilities.Configuration
{
    public static class IConfigurationExtensions
    {
        /// <summary>
        /// Shared logger: each call opens a level-5 scope with its arguments and logs exception
        /// messages here.
        /// </summary>
        static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter __trace = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(IConfigurationExtensions));
        /// <summary>
        /// All three arguments are required. objectFactory receives a declared type and its section
        /// and returns the object to use; a null result sets the property to null or drops that
        /// list element.
        /// </summary>
        public static void Bind(this IConfiguration configuration, object instance, ObjectFactory objectFactory)
        {
            using (__trace.Scope(traceLevel: 5, configuration, instance, objectFactory))
            {
                try
                {
                    if (configuration is null)
                    {
                        throw new ArgumentNullException(nameof(configuration));
                    }
                    if (instance is null)
                    {
                        throw new ArgumentNullException(nameof(instance));
                    }
                    if (objectFactory is null)
                    {
                        throw new ArgumentNullException(nameof(objectFactory));
                    }

                    // First bind any primitive properties on our instance.
                    ConfigurationBinder.Bind(configuration, instance);

                    // Value types (primitives, enums and structs alike) and strings were handled
                    // by the binder call above, so only reference-typed properties reach the
                    // checks below.
                    foreach (PropertyInfo property in instance.GetType().GetProperties())
                    {
                        // Skip any primitive types that we've already bound on our instance via reflection.
                        if (property.PropertyType.IsPrimitive ||
                            property.PropertyType.IsValueType ||
                            property.PropertyType.IsEnum ||
                            property.PropertyType == typeof(string))
                        {
                            continue;
                        }

                        // A property with no matching configuration key keeps whatever it already
                        // holds, including a value set by a constructor.
                        var section = configuration.GetSection(property.Name);
                        if (!section.Exists())
                        {
                            continue;
                        }


                        var propertyType = property.PropertyType;
                        object value;
                        // The standard binder cannot create abstract or interface types, so the
                        // factory builds one and it replaces the property's value. Concrete types
                        // reuse the object already on the instance.
                        if (propertyType.IsAbstract || propertyType.IsInterface)
                        {
                            value = CreateAndBindValueForAbstractPropertyTypeOrInterface(propertyType, objectFactory, section);
                            property.SetValue(instance, value);
                        }
                        else
                        {
                            value = property.GetValue(instance);
                        }

                        // Null means no object was supplied, so there is nothing to descend into.
                        if (value is null)
                        {
                            continue;
                        }

                        // Generic types that implement the non-generic IList, such as List<T>, are
                        // walked element by element, taking the first generic argument as the
                        // element type.
                        if (typeof(IList).IsAssignableFrom(propertyType) && propertyType.IsGenericType)
                        {
                            var listItemType = propertyType.GenericTypeArguments[0];
                            // Skip any primitive types ... still haven't found a way to support lists of primitives!
                            if (listItemType.IsPrimitive ||
                                listItemType.IsValueType ||
                                listItemType.IsEnum ||
                                listItemType == typeof(string))
                            {
                                continue;
                            }

                            // If list type is an interface or abstract class, we need recursively bind.
                            if (listItemType.IsAbstract || listItemType.IsInterface)
                            {
                                // Create a new list with the underlying concrete list type.
                                var list = (IList)Activator.CreateInstance(propertyType);
                                // Children are read by keys "0", "1" and so on until the first
                                // missing index. With children 0 and 1, two items are built and
                                // the loop stops at 2; keys after a gap are never read.
                                for (int index = 0; true; index++)
                                {
                                    var elementSection = section.GetSection(index.ToString());
                                    if (!elementSection.Exists())
                                    {
                                        break;
                                    }
                                    var listItem = CreateAndBindValueForAbstractPropertyTypeOrInterface(listItemType, objectFactory, elementSection);

                                    if (listItem is not null)
                                    {
                                        list.Add(listItem);
                                    }
                                }
                                // The new list replaces the previous one, so elements the property
                                // held before are discarded.
                                property.SetValue(instance, list);
                            }
                            else
                            {
                                // List type is polymorphic enough, we just need to bind it.
                                var list = (IList)property.GetValue(instance, null);
                                // Only elements already in the list are rebound, each against the
                                // child section with its index; entries beyond the list's count
                                // are ignored here.
                                for (int index = 0; index < list.Count; index++)
                                {
                                    var item = list[index];
                                    if (item is not null)
                                    {
                                        section.GetSection(index.ToString()).Bind(item, objectFactory);
                                    }
                                        
                                }
                            }
                        }
                        else
                        {
                            // Recursive bind next layer of complex properties!
                            section.Bind(value, objectFactory);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Nested Bind calls each catch and log, so one failure logs its message at
                    // every level it passes through.
                    __trace.Error(ex.Message);
                    throw;
                }
            }
        }

        /// <summary>
        /// Builds one object for an abstract or interface type and binds its nested properties,
        /// returning null when the factory does.
        /// </summary>
        private static object CreateAndBindValueForAbstractPropertyTypeOrInterface(Type abstractPropertyType, ObjectFactory objectFactory, IConfigurationSection section)
        {
            using (__trace.Scope(traceLevel: 5, abstractPropertyType, objectFactory, section))
            {
                try
                {
                    if (abstractPropertyType is null)
                    {
                        throw new ArgumentNullException(nameof(abstractPropertyType));
                    }
                    if (objectFactory is null)
                    {
                        throw new ArgumentNullException(nameof(objectFactory));
                    }
                    if (section is null)
                    {
                        throw new ArgumentNullException(nameof(section));
                    }


                    var value = objectFactory(abstractPropertyType, section);
                    if (value is not null)
                    {
                        // Recursive bind any nested properties.
                        section.Bind(value, objectFactory);
                    }

                    return value;
                }
                catch (System.Exception ex)
                {
                    __trace.Error(ex.Message);
                    throw;
                }
            }
        }
    }
}
