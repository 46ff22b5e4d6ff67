// Stand-in for SourceGrid (not served by any registry here): members are added from the client's callers.
namespace SourceGrid
{
}
