/*
 * Entry point that wraps an XmlObject in a new configurator so mapping calls can be chained on it.
 */
namespace RenveFen.Utilities
{
	public static class XmlObjectExtensions
	{
		public static XmlObjectConfigurator<T> ConfigureMappings<T>(this T xmlObject) where T : XmlObject
		{
			return new XmlObjectConfigurator<T>(xmlObject);
		}
	}
}
