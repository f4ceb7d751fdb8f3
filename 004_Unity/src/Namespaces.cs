// Namespaces that files import (AreaView, LevelEnterWindow) and nothing of them is used.
namespace CyvoVia.Gourmania.Model.User.Save
{
}

namespace CyvoVia.Gourmania.Model.User.Payments
{
}

namespace CyvoVia.Gourmania.Model.Static.Payments
{
}
