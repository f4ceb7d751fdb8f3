/*
 * View contract that is handed a list of level scores to show as a rating.
 */
using System.Collections.Generic;
using CyvoVia.Gourmania.Model.User.Friends;

namespace CyvoVia.Gourmania.View.Viral
{
    public interface IViralRatingView : IView
    {
        void UpdateRating(IList<UserLevelScore> pRating);
    }
}
