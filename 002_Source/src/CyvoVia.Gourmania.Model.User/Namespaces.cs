// Namespaces that files import and nothing of them is used.
namespace CyvoVia.Gourmania.Model.User.Stats {
}
namespace CyvoVia.Gourmania.Presentation.Focus.Toasts {
}
