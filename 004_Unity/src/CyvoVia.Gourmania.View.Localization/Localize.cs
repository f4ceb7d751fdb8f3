/*
 * When the object wakes, sets the sibling Text component's text to the translation of Key, and
 * leaves the text unchanged if Key is empty.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Localization
{
    [RequireComponent(typeof(Text))]
    public sealed class Localize : MonoBehaviour
    {
        public string Key;

        void Awake() 
        { 
            OnLocalize();
        }

        void OnLocalize()
        {
            if (!string.IsNullOrEmpty(Key)) {
                GetComponent<Text>().text = ViewUtils.Translate(Key);
            }
        }
    }
}
