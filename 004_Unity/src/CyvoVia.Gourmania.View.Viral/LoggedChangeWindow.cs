/*
 * Shows the LoggedObjects group and hides the NotLoggedObjects group when the user is logged in,
 * and does the reverse when not, keeping the flag in mLogged for derived classes; either array may
 * be left null and is then skipped.
 */
namespace CyvoVia.Gourmania.View.Viral
{
    using UnityEngine;

    internal class LoggedChangeWindow : Window, ILoggedChangeWindow
    {
        public GameObject[] LoggedObjects;
        public GameObject[] NotLoggedObjects;

        protected bool mLogged;

        public void UpdateLogged(bool pIsLogged)
        {
            mLogged = pIsLogged;
            SetActive(LoggedObjects, pIsLogged);
            SetActive(NotLoggedObjects, !pIsLogged);
        }

        private static void SetActive(GameObject[] pObjects, bool pActive)
        {
            if (pObjects != null)
            {
                foreach (var lObject in pObjects)
                {
                    lObject.SetActive(pActive);
                }
            }
        }
    }
}
