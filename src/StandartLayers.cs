/*
 * Defines one layer feature and its configuration. init registers the layer with Cell, reserves
 * level-info and extension ids, and creates a state tag with three states (remove, add,
 * remove-multilayer) in that order. These ids are written into Config, where the animation
 * extension later reads them. When a level loads, one reader stores per-cell layer counts or
 * shared multilayers from the JSON field named in the config. It also records the totals in a
 * LayersLevelInfo. The algorithm extension is built through the config's creator only for levels
 * that have this feature's extension info.
 */
using System.Collections.Generic;


using UnityEngine;

public class StandartLayers : Feature {

    public Config config;
    public bool isMultiLayer;

    /// <summary>
    /// Only copies the multilayer flag. The ids in the config stay unset until init runs.
    /// </summary>
    protected StandartLayers(Config config)
    {
        this.config = config;
        this.isMultiLayer = config.layerInfo.isMultiLayer;
    }

    /// <summary>
    /// The default value of Config.algorithmCreator.
    /// </summary>
    static AlgorithmExtension CreatorDefault(Config config) {
        return new Layers_AlgorithmExtension(config);
    }

    public override void init() {
        //register this layer
        Cell.registerLayer(config.layerInfo);

        // The ids fetched here are stored in the shared config, so every extension built from this
        // config uses the same ids.
        config.levelInfoId = LevelInfo.getExtensionID();
        config.extensionId = AlgorithmExtension.assignExtensionID();

        //register states for layers
        StateId stateId = StateId.create();
        // The three states below are created in this order on one tag. The animation extension
        // tells them apart by comparing against these stored values.
        config.stateId = stateId;
        config.StateZone = stateId.zone;

        int stateTag = stateId.createTag();
        config.StateTag = stateTag;
            
        config.StateRemoveLayer = stateId.createState(stateTag);
        config.StateAddLayer = stateId.createState(stateTag);
        config.StateRemoveMultiLayer = stateId.createState(stateTag);
    }

    /// <summary>
    /// Read layers from json 
    /// </summary>
    void readLayers(LevelInfo self, JSONObject level_info) {
        int layer_id = this.config.layerInfo.layerId;

        int total_layers = 0;
        // Each integer in the cell array is added as a layer quantity for this layer id, and the
        // sum is kept in total_layers.
        self.iterateCellsInt(level_info.getArray(this.config.levelInfoField), 
            delegate(Cell cell, int layers, Point point) {
                cell.addLayerQuantity(layer_id, layers);
                total_layers += layers;
            });

        // Level info is written only when at least one layer was found. A level whose cells are
        // all zero does not set it here.
        if (total_layers > 0) {
		    LayersLevelInfo levelInfo = self.getExtensionInfo<LayersLevelInfo>(config.levelInfoId);
            levelInfo.hasFeature = true;
            levelInfo.layersOnLevel = total_layers;
        }
    }

    /// <summary>
    /// Read multilayers from json 
    /// </summary>
    void readMultiLayers(LevelInfo self, JSONObject level_info)
    {
        int layer_id = this.config.layerInfo.layerId;

        int total_layers = 0;
        // Each entry is a two-element array: a list of points, then the layer count of that
        // multilayer.
        var layers = level_info.getArray(this.config.levelInfoField);
        if (layers != null)
        {
            // This counts multilayer entries, not layer quantities. Two entries with 3 layers each
            // give 2.
            total_layers = layers.Count;
            for(int i = 0; i < total_layers; i++)
            {
                var item = layers.getArray(i);
                var jsonPoints = item.getArray(0);
                var jsonLayers = item.getInt(1);

                MultiLayer ml = new MultiLayer();

                ml.readPointsFromJSON(jsonPoints);
                ml.layers = jsonLayers;
                // Every covered cell gets a reference to the same MultiLayer object.
                foreach(Point p in ml.points)
                {
                    var cell = self.table.getCell(p);
                    cell.setMultiLayer(layer_id, ml);
                }
            }
        }

        // Like readLayers, level info is written only when the array had entries.
        if (total_layers > 0)
        {
            LayersLevelInfo levelInfo = self.getExtensionInfo<LayersLevelInfo>(config.levelInfoId);
            levelInfo.hasFeature = true;
            levelInfo.layersOnLevel = total_layers;
        }
    }

    public override void enableFeature(LevelInfo self) {
        // Marks the feature as present in the level info, whatever the layer counts are.
        var level_info = self.getExtensionInfo<LayersLevelInfo>(this.config.levelInfoId);
        level_info.hasFeature = true;
    }

    public override List<AlgorithmExtension> getAlgorithmExtensions(LevelInfo level) {
        // An algorithm extension is created only when the level holds this feature's extension
        // info. Otherwise it returns null.
        if (level.hasExtensionInfo(this.config.levelInfoId)) {
            var listFeatureExtensions = new List<AlgorithmExtension>();
            // The creator can be swapped in the config. By default it builds a
            // Layers_AlgorithmExtension.
            listFeatureExtensions.Add(this.config.algorithmCreator(this.config));
            return listFeatureExtensions;
        }
        return null;
    }

    /// <summary>
    /// Register value functions
    /// </summary>
    public override List<LevelReader> getLevelReaders() {
        // Exactly one reader is registered, matching the multilayer flag.
        if(this.isMultiLayer)
        {
            var outer = new List<LevelReader>();
            outer.Add(this.readMultiLayers);
            return outer;
        }

        var outer1 = new List<LevelReader>();
        outer1.Add(this.readLayers);
        return outer1;
    }

	public override string getId() {
		return this.config.featureName;
	}

    /// <summary>
    /// Signature for config.algorithmCreator.
    /// </summary>
    public delegate AlgorithmExtension AlgorithmExtensionCreator(Config config);

    /// <summary>
    /// Feature config
    /// </summary>
    public class Config
    {
        public string featureName;

		/// <summary>
		/// layerScale is used for any layer count that layerScaleByLayer is missing or too short to
		/// cover.
		/// </summary>
		public float layerScale = 1;
        public List<float> layerScaleByLayer;

        public LayerInfo layerInfo;
        public AimInfo aimInfo;

        /// <summary>
        /// The name of the level JSON array that the readers parse.
        /// </summary>
        public string levelInfoField;
        public DrawZone drawZone = DrawZone.FruitZone;
        public int drawOrder;

		//algorithm config
	    public Layers_DetonationInfo removeTemplate;
		public int removeDuration = 300;
		public int createDuration = 300;
		public int removeScore = 50;
		public bool noDetonation;
		public bool rotateWithTable = false;
        public bool moveLayer = false;
        public Vector2 moveLayerRelative = new Vector2();

        /// <summary>
        /// An extra detonation delay. Zero means no delay.
        /// </summary>
        public int detonationAdditionalDelay; //default is 0: no delay

		//properties by engine
        public int levelInfoId;
        /// <summary>
        /// The fields from here down are filled in by init. Before init they are zero or null.
        /// </summary>
        public int extensionId;
        public StateId stateId;
        public int StateZone;
        public int StateTag;
        public int StateRemoveLayer;
        public int StateAddLayer;
        public int StateRemoveMultiLayer;

        private static AlgorithmExtensionCreator aio;
        /// <summary>
        /// Defaults to CreatorDefault, which getAlgorithmExtensions calls with this config.
        /// </summary>
        public AlgorithmExtensionCreator algorithmCreator = CreatorDefault;
    }
}
