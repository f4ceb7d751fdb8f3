// Namespaces that files import and nothing of them is used.
namespace CyvoVia.Gourmania.Model.Profile
{
}

namespace CyvoVia.Gourmania.Model.Network.Serialization.Binary
{
}
