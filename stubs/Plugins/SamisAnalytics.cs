// Placeholder for the Samis.Analytics namespace: two scripts' using lines need it, nothing else.
namespace Samis.Analytics
{
    internal class Placeholder
    {
    }
}
