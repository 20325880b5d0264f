/*
 * Gives a GameObject a listener that passes its Button's clicks to onClicked with that GameObject,
 * logging the stored name first when log is set.
 */
using calvadorGame.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace calvadorGame
{
    /// <summary>
    /// Joins a Button on a GameObject to a VoidDelegate that gets that GameObject.
    /// </summary>
    public class UGUIBtnListener : MonoBehaviour
    {
        public VoidDelegate onClicked;
        string btnName;
        bool log;

        public static UGUIBtnListener Get(GameObject go, string name, bool log)
        {
            UGUIBtnListener listener = go.GetComponent<UGUIBtnListener>();
            // The Button is hooked only when the listener is first added, so calling Get again
            // just updates the name and log flag and adds no second subscription.
            if (listener == null)
            {
                listener = go.AddComponent<UGUIBtnListener>();
                go.addCompTo<Button>().onClick.AddListener(listener.OnClick);
            }
            listener.btnName = name;
            listener.log = log;
            return listener;
        }

        void OnClick()
        {
            if (log)
            {
                DebugTool.Log(btnName);
            }
            if (onClicked != null)
            {
                onClicked(gameObject);
            }
        }
    }
}
