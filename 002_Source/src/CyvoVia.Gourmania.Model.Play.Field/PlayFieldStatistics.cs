/*
 * Tracks one level's play progress: moves left, done and added by boosts, collected counts per
 * type and in total, and from these the percent, score, stars and target completion. The internal
 * On* methods are the only writers. The public properties derive their values on each read from
 * the stored counts and the Level. Change fires only from OnMove and from a move-adding OnBoost.
 */
namespace CyvoVia.Gourmania.Model.Play.Field {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Core;
	using Static.Levels;
	using Static.Levels.Elements;
	using Static.Items;
	using Objects;

	/// <summary>
	/// Статистика игрового поля.
	/// </summary>
	public sealed class PlayFieldStatistics {
		#region Fields
		/// <summary>
		/// Per-type collected counts, keyed by the integer LevelElementType value and by key 99
		/// from OnBossHelpUse; the += below and the target lookups index keys that may never have
		/// been written.
		/// </summary>
		private readonly IDictionary<Int32, Int32> mCollected;
		private readonly Level mLevel;

		/// <summary>
		/// On statistics changed event.
		/// </summary>
		public event Action Change;

		/// <summary>
		/// Each counter below stores the bitwise complement of its value, so the -1 set in the
		/// constructor reads as 0 through its property (~(-1) = 0), and a stored -6 reads back as
		/// 5.
		/// </summary>
		private Int32 mCollectedObjects;
		private Int32 mNeededObjects;
		private Int32 mMovesLeft;
		private Int32 mMovesDone;
		private Int32 mMovesRepair;
		#endregion
		#region Constructor
		internal PlayFieldStatistics(Level pLevel) {
			this.mCollected = new Dictionary<Int32, Int32>().AsDefaultable();

			this.mCollectedObjects = -1;
			this.mNeededObjects = -1;
			this.mMovesLeft = -1;
			this.mMovesDone = -1;
			this.mMovesRepair = -1;

			// Level must be set before the next lines read it; boss levels aim at BossNeedCount,
			// others at the sum of all per-type targets, e.g. {1:10, 3:5} gives 15.
			this.mLevel = pLevel;
			this.MovesLeft = this.Level.Moves;
			if (this.Level.Type == LevelType.Boss) {
				this.NeededObjects = this.Level.Targets.BossNeedCount;
			} else {
				this.NeededObjects = this.Level.Targets.NeedObjects.Sum(i => i.Value);
			}
		}
		#endregion
		#region Properties
		/// <summary>
		/// Игровой уровень.
		/// </summary>
		public Level Level {
			get { return this.mLevel; }
		}

		/// <summary>
		/// Собранные элементы.
		/// </summary>
		public IDictionary<Int32, Int32> Collected {
			get { return this.mCollected.AsReadOnly(); }
		}

		/// <summary>
		/// Собранное количество элементов (для прогресса!).
		/// </summary>
		public Int32 CollectedObjects {
			get { return ~this.mCollectedObjects; }
			private set { this.mCollectedObjects = ~value; }
		}

		/// <summary>
		/// Все необходимое количество элементов (для прогресса!).
		/// </summary>
		public Int32 NeededObjects {
			get { return ~this.mNeededObjects; }
			private set { this.mNeededObjects = ~value; }
		}

		/// <summary>
		/// Оставшиеся количество ходов.
		/// </summary>
		public Int32 MovesLeft {
			get { return ~this.mMovesLeft; }
			private set { this.mMovesLeft = ~value; }
		}

		/// <summary>
		/// Сделанные ходы.
		/// </summary>
		public Int32 MovesDone {
			get { return ~this.mMovesDone; }
			private set { this.mMovesDone = ~value; }
		}

		/// <summary>
		/// Ходы для восстановления.
		/// </summary>
		public Int32 MovesRepair {
			get { return ~this.mMovesRepair; }
			private set { this.mMovesRepair = ~value; }
		}

		/// <summary>
		/// Оставшееся количество элементов для завершения миссии.
		/// </summary>
		public Int32 ObjectsLeft {
			// Clamped at 0 once the total overshoots, e.g. needed 20 and collected 25 give 0, not
			// -5.
			get { return Math.Max(0, this.NeededObjects - this.CollectedObjects); }
		}

		/// <summary>
		/// Процент (%) от выполнения прогресса.
		/// </summary>
		public Int32 Percent {
			get { return this.GetPercent(this.CollectedObjects); }
		}

		/// <summary>
		/// Текущий набраный счет.
		/// </summary>
		public Int32 Score {
			// Score grows in whole-percent steps, e.g. 37 percent with ScorePerPercent 10 gives
			// 370.
			get { return (this.Percent * Level.ScorePerPercent); }
		}

		/// <summary>
		/// Текущее количество набранных звезд (0-3).
		/// </summary>
		public Int32 Stars {
			get { return this.Level.GetStars(this.Score); }
		}

		/// <summary>
		/// Оставшиеся собрать элементы.
		/// </summary>
		public IDictionary<Int32, Int32> CollectedLeft {
			// Keeps target types still short, but each value is the full need, not the remainder:
			// need {3:10} with 4 collected gives {3:10}.
			get { return this.Level.Targets.NeedObjects.Where(i => i.Value > this.Collected[i.Key]).ToDictionary(i => i.Key, i => i.Value); }
		}

		/// <summary>
		/// Задачи уровня выполнены.
		/// </summary>
		public Boolean IsTargetsComplete {
			get {
				// Boss levels compare the total with BossNeedCount; other levels need every
				// per-type target met, so empty targets count as complete.
				if (this.Level.Type == LevelType.Boss) {
					return this.CollectedObjects >= this.NeededObjects;
				} else {
					return !this.Level.Targets.NeedObjects.Any(i => this.mCollected[i.Key] < i.Value);
				}
			}
		}
		#endregion
		#region Public Methods
		/// <summary>
		/// Получает процент: (возвращает 0-100)
		/// </summary>
		public Int32 GetPercent(Int32 pCollected) {
			// Floors the share of NeededObjects as a percentage, e.g. 3 of 8 gives 37.5 and then
			// 37.
			return (Int32)Math.Floor((Single)pCollected / this.NeededObjects * 100f);
		}

		/// <summary>
		/// Строковое представление.
		/// </summary>
		public override String ToString() {
			String[] s = new String[] {
				"MovesLeft: " + this.MovesLeft,
				"Percent: " + this.Percent,
				"Collected: " + String.Join(" ", this.Collected.Select(i => i.Key + "=" + i.Value).ToArray())
			};
			return String.Join(Environment.NewLine, s);
		}
		#endregion
		#region Internal Methods
		internal void OnCollect(PlayObject pObject) {
			// An object counts one plus its Increment, e.g. Increment 2 adds 3; collecting raises
			// no Change event.
			this.OnCollect(pObject.Type, 1 + pObject.Increment);
		}

		internal void OnCollect(LevelElementType pType, Int32 pCount) {
			this.mCollected[(Int32)pType] += pCount;
			this.CollectedObjects += pCount;
		}

		internal void OnMove() {
			this.MovesDone += 1;
			this.MovesLeft -= 1;
			// MovesLeft stops at 0 while MovesDone keeps counting.
			if (this.MovesLeft < 0) {
				this.MovesLeft = 0;
			}

			if (this.Change != null) {
				this.Change();
			}
		}

		internal void OnBoost(Item pItem) {
			// Only items whose Id is in ItemConst.BoostsAddMoves add their Value to MovesLeft and
			// MovesRepair and fire Change; other items change nothing.
			if (Array.IndexOf(ItemConst.BoostsAddMoves, pItem.Id) != -1) {
				this.MovesLeft += pItem.Value;
				this.MovesRepair += pItem.Value;
				if (this.Change != null) {
					this.Change();
				}
			}
		}

		internal void OnBossHelpUse(Int32 pHelp) {
			this.mCollected[99] += pHelp;
			this.CollectedObjects += pHelp;
		}
		#endregion
	}
}
