using System;

namespace CyvoVia.Gourmania.View.Common
{
    public interface IOrientationView
    {
        event Action ChangeContent;
    }
}
