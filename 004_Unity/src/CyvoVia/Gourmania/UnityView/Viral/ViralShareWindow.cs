namespace CyvoVia.Gourmania.View.Viral
{
    abstract class ViralShareWindow : Window
    {
    }
}
