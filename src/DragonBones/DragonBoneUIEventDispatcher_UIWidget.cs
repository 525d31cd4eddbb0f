/*
 * Exposes the widget's listener registry through IEventDispatcher<EventObject>: each DB-prefixed
 * method passes its arguments unchanged to the matching inherited add, dispatch, has or remove
 * method, so both sets of calls share one registry.
 */
namespace DragonBones
{
	/// <summary>
	/// The UIDragonBones custom mono event for NGUI
	/// </summary>
	public class DragonBoneUIEventDispatcher_UIWidget :  UIEventDispatcher_UIWidget<EventObject>, IEventDispatcher<EventObject>
	{
		public DragonBoneUIEventDispatcher_UIWidget()
		{
		}


		#region IEventDispatcher_Impl
		public void AddDBEventListener(string type, ListenerDelegate<EventObject> listener)
		{
			this.AddEventListener(type , listener);
		}

		public void DispatchDBEvent(string type, EventObject eventObject)
		{
			this.DispatchEvent(type , eventObject);
		}

		public bool HasDBEventListener(string type)
		{
			return this.HasEventListener(type);
		}

		public void RemoveDBEventListener(string type, ListenerDelegate<EventObject> listener)
		{
			this.RemoveEventListener(type , listener);
		}
		#endregion
	}
}
