/*
 * Marks a fair as finished in user data as soon as the presenter is created, while its window
 * shows the result.
 */
using CyvoVia.Gourmania.Model.User.Fairs;
using CyvoVia.Gourmania.View.Game;

namespace CyvoVia.Gourmania.Presentation.Game
{
    internal sealed class FairFinishPresenter : Presenter<IFairFinishWindow>
    {
        private readonly UserFair mFair;

        public FairFinishPresenter(UserFair pFair)
        {
            mFair = pFair;
        }

        protected override object ViewVariant
        {
            // The window variant comes from the fair's static definition, so the view can be
            // chosen per fair.
            get { return mFair.Fair; }
        }

        protected override void OnCreate()
        {
            base.OnCreate();

            Model.Run(() =>
            {
                if (!Alive)
                    return;

                UserData.FinishFair(mFair);
            });
        }
    }
}
