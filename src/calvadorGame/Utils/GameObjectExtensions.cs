using UnityEngine;

namespace calvadorGame.Utils
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// The GameObject's T, added when it has none.
        /// </summary>
        public static T addCompTo<T>(this GameObject go) where T : Component
        {
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }
    }
}
