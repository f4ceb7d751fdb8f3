/*
 * Describes one visual effect on the play field: the cell it happens at, which of the listed kinds
 * it is, and a free-form bag of named values.
 */
namespace CyvoVia.Gourmania.Model.Play.Field
{
	using System.Collections.Generic;

	using CyvoVia.Core.Math;

	public sealed class PlayFieldAnimation
	{
		public enum AnimationType
		{
			MatchCross,

			Match5,

			Match4,

			MegaBoom,

			TurboSplinterHorizontal,

			TurboSplinterVertical,

			Oven,

			SuperFruit,

			Mixer,

			BoostScoop,

			BoostSplinter,

			BoostCooker,

			BoostBucket,

			BoostPrimus
		}

		public Vector2i Position { get; internal set; }

		public AnimationType Type { get; internal set; }

		public IDictionary<string, object> Data { get; internal set; }
	}
}
