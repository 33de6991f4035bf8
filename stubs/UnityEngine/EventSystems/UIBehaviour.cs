// Stand-in for the Unity engine: UIBehaviour, the base of the UI components. Its messages are
// virtual so that the components can extend them.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }

		public virtual bool IsActive() { return isActiveAndEnabled; }
	}
}
