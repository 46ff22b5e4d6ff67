/*
 * Adds no overrides, so it converts exactly as the base TypeConverter does.
 */
using System.ComponentModel;

namespace RenveFen.Helpers.PropertyEditor
{
    public class ReadOnlyTypeConverter : TypeConverter
    {
    }
}
