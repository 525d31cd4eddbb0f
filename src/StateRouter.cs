/*
 * Dispatches state changes to listeners stored in a list indexed by zone and then by tag. route
 * decodes a change's newState with the same arithmetic StateId uses to encode it, then calls every
 * listener registered for that zone and tag. The count digits are ignored, so every state of a tag
 * reaches the same listeners.
 */
using System;
using System.Collections.Generic;

// Подбор обработчика для нового состояния
public class StateRouter {
	private readonly List<List<List<StateListener>>> newState = new List<List<List<StateListener>>>(); // Новое состояние

	public StateRouter() { }

	/// <summary>
	/// Pads the list with nulls up to id and creates the slot on first use, so registration works
	/// for any non-negative id in any order.
	/// </summary>
	private T getOrCreateListItem<T>(List<T> list, int id) where T : class, new() {
		if (list.Count <= id) {
			if (list.Capacity <= id)
				list.Capacity = id + 1;

			while (list.Count < id + 1)
				list.Add(null);
		}

		if (list[id] == null)
			list[id] = new T();

		return list[id];
	}

	private void register(List<List<List<StateListener>>> list, int zone, int tag, StateListener listener) {
       		if (listener!=null) {
			var listZone = getOrCreateListItem(list, zone);
			var listTag = getOrCreateListItem(listZone, tag);
			listTag.Add(listener);
		}
	}

	public void registerNewStateListener(int zone, int tag, StateListener listener) { register(newState, zone, tag, listener); }

	private void redirect(List<List<List<StateListener>>> list, int state, StateChange change) {
		int zone = state / 10000;
		int tag = (state % 10000) / 100;

		// Zones or tags with no registration are skipped, so a change without listeners is dropped
		// silently.
		if (zone < list.Count && list[zone] != null && tag < list[zone].Count) {
			var listeners = list[zone][tag];
			if (listeners != null)
				foreach (var listener in listeners)
					listener(change);
		}
	}

	public void route(StateChange change) {
		// Выбор метода в зависимости от статуса
		redirect(newState, change.newState, change);
	}

	public void destroy() {
		newState.Clear();
	}
}
