/*
 * Share window for a finished episode; on localization its Label shows the "episode" text
 * formatted with Episode, so Episode must be set first.
 */
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Viral
{
    sealed class ViralEpisodeCompleteWindow : ViralShareWindow, IViralEpisodeCompleteWindow
    {
        public Text Label;

        public int Episode { get; set; }
        
        protected override void OnLocalize()
        {
            base.OnLocalize();

            Label.text = ViewUtils.TranslateFormat("episode", Episode);
        }
    }
}
