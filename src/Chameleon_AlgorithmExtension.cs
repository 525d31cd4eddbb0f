/*
 * After a user move that detonates something, replaces every chameleon fruit on the table with a
 * new one in the other colour. The start callback sets a flag only for user-initiated detonations.
 * The finish callback reads and clears it, gathers all replacements into one FigureDetonation and
 * sends it to the animation. The config for the CustomFruit base is built from the chameleon
 * config.
 */
using System.Collections.Generic;

public class Chameleon_AlgorithmExtension: CustomFruit_AlgorithmExtension
{
	readonly ChameleonFeature.ChameleonConfig ch_config;

	public Chameleon_AlgorithmExtension(ChameleonFeature.ChameleonConfig ch_config) : base(getFruitConfig(ch_config)) {
		this.ch_config = ch_config;
	}

	private static CustomFruit_Config getFruitConfig(ChameleonFeature.ChameleonConfig ch_config) {
		return new CustomFruit_Config() {
			allowDetonation = true,
			detonateAsNeigboor = false,
			extensionId = ch_config.chameleonExtensionId,
			featureName = ch_config.featureName,
			fruitType = ch_config.fruitType,
			removeBottomLayers = true,
			allowAutoReplacement = true, // специализация чтоб не мигал изза отсутствия фигур

			aim = FeatureManager.Instance.getTaskTypeByName("AimFruits"),
			taskTag_color = true,
		};
	}

	bool is_going_to_fly = false;
	/// <summary>
	/// Detonations not started by the user leave the flag as it is.
	/// </summary>
	protected virtual void hook_detonateEverything_start(bool user_iniated)
	{
		if(user_iniated) {
			is_going_to_fly = true;
		}
	}

	private Fruit getNewChameleon(Cell cell) {
		Fruit currentFruit = cell.fruit;

		int new_color = ch_config.fruitColorA;
		// Colour A becomes B, and any other colour, B included, becomes A.
		if (currentFruit.color == ch_config.fruitColorA) { new_color = ch_config.fruitColorB; }
		var result = new Fruit(algorithm.NextID, new_color, ch_config.fruitType, 0);
		return result;
	}

	/// <summary>
	/// The flag is cleared on every finish, so a move that detonates nothing also resets it.
	/// Returns true only when at least one chameleon was replaced.
	/// </summary>
	protected virtual bool hook_detonateEverything_finish(bool has_something_detonated)
	{
		if (is_going_to_fly && has_something_detonated) {
			is_going_to_fly = false;
			int fruit_type = ch_config.fruitType;
			
			bool chameleon_found = false;
			FigureDetonation info = FigureDetonation.createEmpty();
			algorithm.table.forEach((Cell cell, Point point) => {
				if(cell.fruit != null && cell.fruit.type == fruit_type) {
					Fruit new_chameleon = getNewChameleon(cell);
					// The new fruit is recorded against the point, and the old fruit there is
					// removed at delay 0 in the same info.
					info.replaceFruitsDuringDetonation[point] = new_chameleon;
					standartCombinations.removePointFruitExtended(0, info, point, true);					
					chameleon_found = true;
				}
			});

			// Nothing is sent to the animation when the table holds no chameleons.
			if(chameleon_found) {
				core.calculateDetonation.sendToAnimation(info, 0);
			}
			
			return chameleon_found;
		} else {
			is_going_to_fly = false;
			return false;
		}
	}

	public override List<DetonationStartCallback> getDetonationStartCallbacks()
	{
		List<DetonationStartCallback> list = base.getDetonationStartCallbacks();
		// The base may return null, so a new list is made to hold this hook.
		if(list == null) list = new List<DetonationStartCallback>();

		list.Add(hook_detonateEverything_start);
		return list;
	}

	public override List<DetonationFinishedCallback> getDetonationFinishedCallbacks()
	{
		List<DetonationFinishedCallback> list = base.getDetonationFinishedCallbacks();
		if(list == null) list = new List<DetonationFinishedCallback>();

		list.Add(hook_detonateEverything_finish);
		return list;
	}
}
