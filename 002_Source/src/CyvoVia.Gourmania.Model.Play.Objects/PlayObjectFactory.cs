/*
 * Builds play objects from level element types. A static table maps each supported type to a
 * constructor delegate, and Create runs that delegate and stamps the requested type on the result.
 * Several types share one class: Wafer and Egg both become PlayObjectEgg, and the six Common types
 * become PlayObjectColor. The class alone therefore does not tell which type an object is.
 */
namespace CyvoVia.Gourmania.Model.Play.Objects {
	using System;
	using System.Collections.Generic;
	using Static.Levels.Elements;

	static class PlayObjectFactory {
		private static readonly IDictionary<LevelElementType, Func<PlayObject>> Creators = new Dictionary<LevelElementType, Func<PlayObject>> {
			{ LevelElementType.Common1, Create<PlayObjectColor> },
			{ LevelElementType.Common2, Create<PlayObjectColor> },
			{ LevelElementType.Common3, Create<PlayObjectColor> },
			{ LevelElementType.Common4, Create<PlayObjectColor> },
			{ LevelElementType.Common5, Create<PlayObjectColor> },
			{ LevelElementType.Common6, Create<PlayObjectColor> },
			{ LevelElementType.DropDown1, Create<PlayObjectDropDown> },
			{ LevelElementType.DropDown2, Create<PlayObjectDropDown> },
			{ LevelElementType.DropDown3, Create<PlayObjectDropDown> },
			{ LevelElementType.Cat, Create<PlayObjectCat> },
			{ LevelElementType.Wafer, Create<PlayObjectEgg> },
			{ LevelElementType.Milk, Create<PlayObjectMilk> },
			{ LevelElementType.Egg, Create<PlayObjectEgg> },
			{ LevelElementType.Mixer, Create<PlayObjectMixer> },
			{ LevelElementType.WaffleIron, Create<PlayObjectWaffleIron> },
			{ LevelElementType.Mouse, Create<PlayObjectMouse> },
			{ LevelElementType.SuperFruit, Create<PlayObjectSuperFruit> },
			{ LevelElementType.TurboSplinter, Create<PlayObjectTurboSplinter> },
			{ LevelElementType.Oven, Create<PlayObjectOven> },
			{ LevelElementType.MegaBoom, Create<PlayObjectMegaBoom> }
		};

		private static PlayObject Create<T>() where T : PlayObject, new() {
			return new T();
		}

		/// <summary>
		/// Returns null for any type missing from the table, such as Ice, so callers must check;
		/// Type is set here because the new instance does not know which key chose it.
		/// </summary>
		public static PlayObject Create(LevelElementType pType) {
			Func<PlayObject> lCreator;
			PlayObject lResult = null;
			if (Creators.TryGetValue(pType, out lCreator)) {
				lResult = lCreator();
				lResult.Type = pType;
			}
			return lResult;
		}
	}
}
