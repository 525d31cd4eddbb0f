/*
 * Hands out numeric state codes. Each instance gets a new zone, tags count up per instance, and
 * createState numbers states within a tag.
 */
using System.Collections.Generic;

public class StateId {
	private static int NextId = 1;

	public int zone = 0;
	private int nextTag = 1;
	private Dictionary<int, int> stateCounts = new Dictionary<int, int>();

	private StateId(int zone) {
		this.zone = zone;
	}

	public int createTag() {
		int result = nextTag;
		nextTag++;
		return result;
	}

	public int createState(int tag) {
		int result;
		stateCounts.TryGetValue(tag, out result);
		result++;
		stateCounts[tag] = result;
		// With zone 2 and tag 3, the first call gives 20301, which StateRouter splits back into
		// zone 2 and tag 3.
		return zone * 10000 + tag * 100 + result;
	}

	public static StateId create() {
		int zone = NextId;
		NextId++;
		return new StateId(zone);
	}
}
