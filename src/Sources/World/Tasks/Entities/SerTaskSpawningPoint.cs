
/*
 * Describes a hero, track and task for a spawning point, serialized under short keys, with an
 * optional temporary mode that also carries spawnUntilTaskId.
 */
namespace Sources.World.Tasks.Entities
{
    [System.Serializable]
    public class SerTaskSpawningPoint : JSONSupport
    {
        public string trackId;
        public string heroId;
        public int taskId;
        public bool isTemporary;
        public int spawnUntilTaskId;

        public override JSONObject toJSON()
        {
            JSONObject obj = new JSONObject();

            obj.set("i", this.trackId);
            obj.set("h", this.heroId);
            obj.set("t", this.taskId);
            // Only temporary points write "tp" = 1 and "ut"; for permanent points both keys are
            // omitted.
            if (this.isTemporary)
            {
                obj.set("tp", 1);
                obj.set("ut", this.spawnUntilTaskId);
            }

            return obj;
        }

        public override void fromJSON(JSONObject obj)
        {
            this.trackId = obj.getString("i");
            this.heroId = obj.getString("h");
            this.taskId = obj.getInt("t");
            this.isTemporary = (obj.getInt("tp") == 1);
            // spawnUntilTaskId is read only when "tp" was 1, matching the writer; otherwise the
            // field keeps its current value.
            if (this.isTemporary)
            {
                this.spawnUntilTaskId = obj.getInt("ut");
            }
        }
    }
}
