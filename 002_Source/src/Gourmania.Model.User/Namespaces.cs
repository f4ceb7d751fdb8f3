// Namespaces that files import and nothing of them is used.
namespace CyvoVia.Gourmania.Model.User.Stats {
}
