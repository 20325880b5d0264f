using UnityEngine;

namespace calvadorGame
{
    /// <summary>
    /// Base of the game's views: Unity's Awake, Start, Update and OnDestroy call the Game* methods.
    /// </summary>
    public class ViewBasic : MonoBehaviour
    {
        protected Facade facade
        {
            get { return Facade.instance; }
        }

        void Awake()
        {
            GameAwake();
        }

        void Start()
        {
            GameStart();
        }

        void Update()
        {
            GameUpdate();
        }

        void OnDestroy()
        {
            GameOnDestroy();
        }

        protected virtual void GameAwake()
        {
        }

        protected virtual void GameStart()
        {
        }

        protected virtual void GameUpdate()
        {
        }

        protected virtual void GameOnDestroy()
        {
        }
    }
}
