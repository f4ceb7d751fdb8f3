/*
 * View contract for the map's bottom panel, raising Collections and Requests with no data.
 */
using System;

namespace CyvoVia.Gourmania.View.Area
{
    public interface IAreaBottomPanelView : IView
    {
        event Action Collections;
        event Action Requests;
    }
}
