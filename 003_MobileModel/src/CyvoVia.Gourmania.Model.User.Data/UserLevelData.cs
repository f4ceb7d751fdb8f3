using System.Xml.Serialization;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.User.Levels;
using SQLite;

namespace CyvoVia.Gourmania.Model.User.Data
{
    /// <summary>
    /// Класс представляет данные о состоянии одного уровня.
    /// </summary>
    [Table("levels")]
    internal sealed class UserLevelData
    {
        /// <summary>
        /// Создает класс для заполнения данных о состоянии уровня.
        /// </summary>
        public UserLevelData()
        {
        }

        /// <summary>
        /// Идентификатор уровня.
        /// </summary>
        [PrimaryKey, Column("level_id")]
        public int Id { get; set; }

        /// <summary>
        /// Наилучший результат на заданном уровне.
        /// </summary>
        [Column("best_score")]
        public int BestScore { get; set; }
    }
}
