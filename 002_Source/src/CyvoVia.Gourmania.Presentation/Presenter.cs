/*
 * Binds a presenter to one view of type TView, built and driven on the view thread through
 * Game.View.Run. OnCreate creates the view unless one was set beforehand, then waits for the view
 * to start. OnViewStarted then calls OnCreateView and, if the view is a window, hooks the window's
 * events and hands it to the game's WindowQueue. OnDestroy takes the window out of the queue and
 * disposes the view, again on the view thread.
 */
using CyvoVia.Gourmania.View;

namespace CyvoVia.Gourmania.Presentation
{
    internal abstract class Presenter<TView> : PresenterContainer where TView : class, IView
    {
        #region Fields

        /// <summary>
        /// Read once in OnViewStarted, right after OnCreateView, to choose WindowQueue.OpenNow over
        /// Add. OpenNow must therefore be called in OnCreateView or earlier to have any effect.
        /// </summary>
        private bool mOpenNow;

        #endregion

        #region Properties

        public TView View { get; set; }

        protected virtual object ViewVariant
        {
            get { return null; }
        }

        private IWindow Window
        {
            get { return View as IWindow; }
        }

        #endregion

        #region Methods

        protected override void OnCreate()
        {
            base.OnCreate();

            Game.View.Run(() =>
            {
                if (!Alive)
                    return;

                if (View == null)
                    View = (TView)Game.View.CreateView(typeof(TView), ViewVariant);

                if (View.Alive)
                    OnViewStarted();
                else
                    View.CreateView += OnViewStarted;
            });
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The queue is read now because the lambda runs later on the view thread, and by then
            // Dispose may already have cleared Game.
            var lQueue = Game.WindowQueue;
            Game.View.Run(() =>
            {
                if (View == null)
                    return;

                if (Window != null)
                    lQueue.Remove(Window);

                View.Dispose();
            });
        }

        protected virtual void OnCreateView()
        {
        }

        protected virtual void OnWindowOpened()
        {
        }

        /// <summary>
        /// Default answer to the window asking to close: disposing the presenter also removes the
        /// window from the queue and disposes the view.
        /// </summary>
        protected virtual void OnClose()
        {
            Dispose();
        }

        // Opens the window at once, on top of the open ones, instead of waiting its turn
        protected void OpenNow()
        {
            mOpenNow = true;
        }

        // Closes the window on the view thread; the presenter stays alive
        protected void CloseNow()
        {
            Game.WindowQueue.Remove(Window);
            Window.Hide();
        }

        private void OnViewStarted()
        {
            // disposed before its view started: the view can be destroyed only now
            if (!Alive)
            {
                View.Dispose();
                return;
            }

            OnCreateView();

            var lWindow = Window;
            if (lWindow == null)
                return;

            lWindow.Opened += OnWindowOpened;
            lWindow.Close += OnClose;

            if (mOpenNow)
                Game.WindowQueue.OpenNow(lWindow);
            else
                Game.WindowQueue.Add(lWindow);
        }

        #endregion
    }
}
