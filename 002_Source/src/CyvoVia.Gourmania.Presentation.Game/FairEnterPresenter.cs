/*
 * Offers entry to a fair, choosing the window variant by the fair's static Fair. Entering queues,
 * on the model thread, a switch of the game scene to the fair's area.
 */
using CyvoVia.Gourmania.Model.User.Fairs;
using CyvoVia.Gourmania.Presentation.Area;
using CyvoVia.Gourmania.View.Game;

namespace CyvoVia.Gourmania.Presentation.Game
{
    internal sealed class FairEnterPresenter : Presenter<IFairEnterWindow>
    {
        private readonly UserFair mFair;

        public FairEnterPresenter(UserFair pFair)
        {
            mFair = pFair;
        }

        protected override object ViewVariant
        {
            get { return mFair.Fair; }
        }

        protected override void OnCreateView()
        {
            base.OnCreateView();

            View.Enter += OnEnter;
        }

        private void OnEnter()
        {
            if (!Alive)
                return;

            Model.Run(() =>
            {
                // Checked again because the presenter may have closed while the action waited in
                // the queue.
                if (!Alive)
                    return;

                Parent<GamePresenter>().SwitchScene(this, new AreaFairPresenter(mFair));
            });
        }
    }
}
