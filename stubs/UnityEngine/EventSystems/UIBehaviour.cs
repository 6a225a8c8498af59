// Stand-in for the Unity engine's UI system (UnityEngine.EventSystems): UIBehaviour, the base of the
// UI components. Its messages are declared as the engine declares them, so the stand-in's frame loop
// calls the overrides of the components and of the game's subclasses.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}
