/*
 * Gives consumers the framework settings loaded from the JSON configuration file.
 */
namespace RenveFen.Framework.Configurator
{
    public interface IRenveFenConfiguration
    {
        RenveFenSettings RenveFenSettings { get; }
    }
}
