using System.Xml.Serialization;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.User.Levels;
using SQLite;

namespace CyvoVia.Gourmania.Model.User.Data
{
    /// <summary>
    /// Класс представляет данные о состоянии одного эпизода.
    /// </summary>
    [Table("episodes")]
    internal sealed class UserEpisodeData
    {
        /// <summary>
        /// Создает класс для заполнения данных о состоянии эпизода.
        /// </summary>
        public UserEpisodeData()
        {
        }

        /// <summary>
        /// Идентификатор эпизода.
        /// </summary>
        [PrimaryKey, Column("episode_id")]
        public int Id { get; set; }

        /// <summary>
        /// Булева переменная, принимает истинное значение, если эпизод открыт.
        /// </summary>
        [Column("opened")]
        public bool IsOpen { get; set; }

        /// <summary>
        /// Время открытия эпизода.
        /// </summary>
        [Column("open_time")]
        public long OpenTime { get; set; }

        /// <summary>
        /// Коллекция открывших эпизод друзей.
        /// </summary>
        [Column("friends")]
        public string FriendsHelp { get; set; }
    }
}
