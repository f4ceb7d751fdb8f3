using SQLite;

namespace CyvoVia.Gourmania.Model.User.Data
{
    /// <summary>
    /// Класс представляет информацию о состоянии ярмарочной игры.
    /// </summary>
    [Table("fairs")]
    internal sealed class UserFairData
    {
        /// <summary>
        /// Создает класс для заполнения данных о состоянии ярмарочной игры.
        /// </summary>
        public UserFairData()
        {
        }

        /// <summary>
        /// Идентификатор ярмарки.
        /// </summary>
        [Column("fair_id"), PrimaryKey]
        public int Id { get; set; }

        /// <summary>
        /// Числовое состояние ярмарки.
        /// </summary>
        [Column("state")]
        public int State { get; set; }

        /// <summary>
        /// Набранное количество очков на ярмарке.
        /// </summary>
        [Column("score")]
        public int Score { get; set; }

        /// <summary>
        /// Отметка времени ярмарки.
        /// </summary>
        [Column("time")]
        public long Time { get; set; }

        /// <summary>
        /// Количество открытий ярмарки.
        /// </summary>
        [Column("open_count")]
        public int OpenCount { get; set; }

        /// <summary>
        /// Количество завершений ярмарки.
        /// </summary>
        [Column("fisish_count")]
        public int FinishCount { get; set; }
    }
}
