/*
 * A window whose OnShare raises Share; with no listener it does nothing.
 */
using System;

namespace CyvoVia.Gourmania.View.Viral
{
    abstract class ViralShareWindow : Window, IViralShareWindow
    {
        public event Action Share;

        public void OnShare()
        {
            if (Share != null)
            {
                Share();
            }
        }
    }
}
