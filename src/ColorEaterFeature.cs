/// <summary>
/// Sets up a layer feature for the color eater. The constructor fixes the layer scale at 1 and
/// turns off detonation on the config it receives. After base setup, init asks the config's state
/// id source for one tag and one state each for idle, eat, jump and dizzy, and stores them in the
/// config. These fields stay zero until init runs, and listener registration reads them. Nothing is
/// created when the config is not a ColorEaterConfig.
/// </summary>
public class ColorEaterFeature : StandartLayers
{
	public class ColorEaterConfig : Config
	{
		public int _color;

		public int _idle_state_tag;

		public int _idle_state;

		public int _eat_state_tag;

		public int _eat_state;

		public int _jump_state_tag;

		public int _jump_state;

		public int _dizzy_state_tag;

		public int _dizzy_state;
	}

	protected ColorEaterFeature(ColorEaterConfig config)
		: base(config)
	{
		config.layerScale = 1f;
		config.noDetonation = true;
	}

	public override void init()
	{
		base.init();
		ColorEaterConfig colorEaterConfig = config as ColorEaterConfig;
		if (colorEaterConfig != null)
		{
			colorEaterConfig._idle_state_tag = colorEaterConfig.stateId.createTag();
			colorEaterConfig._idle_state = colorEaterConfig.stateId.createState(colorEaterConfig._idle_state_tag);
			colorEaterConfig._eat_state_tag = colorEaterConfig.stateId.createTag();
			colorEaterConfig._eat_state = colorEaterConfig.stateId.createState(colorEaterConfig._eat_state_tag);
			colorEaterConfig._jump_state_tag = colorEaterConfig.stateId.createTag();
			colorEaterConfig._jump_state = colorEaterConfig.stateId.createState(colorEaterConfig._jump_state_tag);
			colorEaterConfig._dizzy_state_tag = colorEaterConfig.stateId.createTag();
			colorEaterConfig._dizzy_state = colorEaterConfig.stateId.createState(colorEaterConfig._dizzy_state_tag);
		}
	}
}
