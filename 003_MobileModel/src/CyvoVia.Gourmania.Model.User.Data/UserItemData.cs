using System.Xml.Serialization;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.User.Levels;
using SQLite;

namespace CyvoVia.Gourmania.Model.User.Data
{
    /// <summary>
    /// Класс представляет данные о состоянии одного предмета.
    /// </summary>
    [Table("items")]
    internal sealed class UserItemData
    {
        /// <summary>
        /// Актуальное количество предмета.
        /// </summary>
        private int mCount = -1;

        /// <summary>
        /// Изменения текущего количества.
        /// </summary>
        private int mChange = -1;

        /// <summary>
        /// Создает класс для заполнения данных о состоянии предмета.
        /// </summary>
        public UserItemData()
        {
        }

        /// <summary>
        /// Идентификатор предмета.
        /// </summary>
        [PrimaryKey, Column("item_id")]
        public int Id { get; set; }

        /// <summary>
        /// Время последнего использования предмета.
        /// </summary>
        [Column("last_use_time")]
        public long LastUseTime { get; set; }

        /// <summary>
        /// Доступное количество предмета.
        /// </summary>
        [Column("quantity")]
        public int Count
        {
            // The field holds the bitwise complement. The initial -1 reads as 0, and Count = 5
            // stores -6. Since ~ is its own inverse, every int round-trips.
            get { return ~mCount; }
            set { mCount = ~value; }
        }

        /// <summary>
        /// Количество изменений на устройстве.
        /// </summary>
        [Column("change")]
        public int Change
        {
            // Stored as a complement like Count, so a new instance reports Change as 0.
            get { return ~mChange; }
            set { mChange = ~value; }
        }
    }
}
