/*
 * Stands in for the view side in tests: actions posted through Run wait in a queue until Frame,
 * which drains it, starts each newly created view by marking it "Alive" and raising its CreateView
 * handler, then drains again. Views are DispatchProxy instances of Fake, which keeps property
 * values and event handlers in a dictionary keyed by member name and records other calls by method
 * name. Tests read Values and Calls through Fake.Of and fire view events with Raise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CyvoVia.Gourmania.View;
using CyvoVia.Gourmania.View.Tools;

namespace Gourmania.Tests.Presentation
{
    /// <summary>
    /// Test helper: the view thread as a queue run frame by frame; views are <see cref="Fake"/>s that start one frame
    /// after they are created, as Unity's Start does.
    /// </summary>
    internal sealed class FakeViewController : IViewController
    {
        /// <summary>
        /// Nothing runs these until Frame, so the test decides when view work happens.
        /// </summary>
        private readonly Queue<Action> mActions = new Queue<Action>();

        /// <summary>
        /// Every view CreateView returned, in creation order; Frame scans it for views not started
        /// yet.
        /// </summary>
        public readonly List<IView> Views = new List<IView>();

        public IViewTools Tools { get; set; }

        public void Run(Action pAction)
        {
            mActions.Enqueue(pAction);
        }

        public void Quit() { }

        public IView CreateView(Type pType, object pVariant)
        {
            // DispatchProxy.Create throws unless pType is an interface; the result is a Fake
            // behind that interface.
            var lView = (IView)DispatchProxy.Create(pType, typeof(Fake));
            Views.Add(lView);
            return lView;
        }

        public void Frame()
        {
            // First drain: queued actions may create views, and those start in this same frame.
            while (mActions.Count > 0)
                mActions.Dequeue()();
            // ToList takes a snapshot, so views created by a CreateView handler are not added
            // during enumeration and start on the next Frame; "Alive" is set before raising so a
            // view never starts twice.
            foreach (var lView in Views.Select(Fake.Of).Where(i => !i.Has("Alive")).ToList())
            {
                lView.Values["Alive"] = true;
                lView.Raise("CreateView");
            }
            // Second drain runs what the CreateView handlers queued, so a view's start settles
            // within one Frame.
            while (mActions.Count > 0)
                mActions.Dequeue()();
        }
    }

    /// <summary>
    /// Test helper: any interface; keeps what is set and the handlers added, records the calls; Open raises Opened.
    /// </summary>
    public class Fake : DispatchProxy
    {
        /// <summary>
        /// Property values by property name and combined handlers by event name; "Alive" is the
        /// marker FakeViewController adds.
        /// </summary>
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        /// <summary>
        /// Method names in call order, duplicates kept, including getters of members never set.
        /// </summary>
        public readonly List<string> Calls = new List<string>();

        public static T Of<T>()
        {
            return DispatchProxy.Create<T, Fake>();
        }

        /// <summary>
        /// The cast throws InvalidCastException if pObject is not a Fake proxy.
        /// </summary>
        public static Fake Of(object pObject)
        {
            return (Fake)pObject;
        }

        public bool Has(string pName)
        {
            return Values.ContainsKey(pName);
        }

        public void Raise(string pEvent)
        {
            (Values.GetValueOrDefault(pEvent) as Delegate)?.DynamicInvoke();
        }

        protected override object Invoke(MethodInfo pMethod, object[] pArgs)
        {
            var lName = pMethod.Name;
            // "set_Type" gives "Type" and "add_Close" gives "Close"; a name with no underscore
            // stays whole, since IndexOf returns -1.
            var lMember = lName.Substring(lName.IndexOf('_') + 1);
            object lValue;
            // Combine and Remove accept null, so the first add stores the handler itself and
            // removing the last one stores null, which Has still counts.
            if (lName.StartsWith("add_"))
                Values[lMember] = Delegate.Combine(Values.GetValueOrDefault(lMember) as Delegate, (Delegate)pArgs[0]);
            else if (lName.StartsWith("remove_"))
                Values[lMember] = Delegate.Remove(Values.GetValueOrDefault(lMember) as Delegate, (Delegate)pArgs[0]);
            else if (lName.StartsWith("set_"))
                Values[lMember] = pArgs[0];
            else if (lName.StartsWith("get_") && Values.TryGetValue(lMember, out lValue))
                return lValue;
            else
                Calls.Add(lName);

            // Raising Opened here lets code that waits for a window to open go on without a real
            // view.
            if (lName == "Open")
                Raise("Opened");
            // Unstored value-type results come back as defaults, such as false or 0; reference
            // types and void get null.
            return pMethod.ReturnType.IsValueType && pMethod.ReturnType != typeof(void) ? Activator.CreateInstance(pMethod.ReturnType) : null;
        }
    }
}
