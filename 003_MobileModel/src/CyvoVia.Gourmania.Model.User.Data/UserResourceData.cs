using SQLite;

namespace CyvoVia.Gourmania.Model.User.Data
{
    /// <summary>
    /// Класс представляет данные о состоянии определенного ресурса.
    /// </summary>
    [Table("resources")]
    internal sealed class UserResourceData
    {
        /// <summary>
        /// Рассчитанное значение заданного ресурса.
        /// </summary>
        private int mValue = -1;

        /// <summary>
        /// Создает класс для заполнения данных о состоянии ресурса.
        /// </summary>
        public UserResourceData()
        {
        }

        /// <summary>
        /// Тип ресурса.
        /// </summary>
        [Column("type"), PrimaryKey]
        public int Type { get; set; }

        /// <summary>
        /// Время последнего расчета.
        /// </summary>
        [Column("timestamp")]
        public long Time { get; set; }

        /// <summary>
        /// Рассчитанное значение ресурса.
        /// </summary>
        [Column("value")]
        public int Value
        {
            // The field holds the bitwise complement. The initial -1 reads as 0, and Value = 7
            // keeps -8 in the field.
            get { return ~mValue; }
            set { mValue = ~value; }
        }
    }
}
