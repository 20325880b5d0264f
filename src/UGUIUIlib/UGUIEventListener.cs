using calvadorGame;
using calvadorGame.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UGUIUIlib
{
    /// <summary>
    /// Click listener for any UI GameObject: onClick gets the clicked GameObject.
    /// </summary>
    public class UGUIEventListener : MonoBehaviour, IPointerClickHandler
    {
        public VoidDelegate onClick;

        public static UGUIEventListener Get(GameObject go)
        {
            return go.addCompTo<UGUIEventListener>();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (onClick != null)
            {
                onClick(gameObject);
            }
        }
    }
}
