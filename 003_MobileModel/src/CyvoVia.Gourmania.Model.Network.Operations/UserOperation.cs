using System.Collections.Generic;
using CyvoVia.Core.Serialization;

namespace CyvoVia.Gourmania.Model.Network.Operations
{
    /// <summary>
    /// Класс представляет механизм запросов для работы с пользовательскими и социальными данными.
    /// </summary>
    internal abstract class UserOperation : Operation
    {
        /// <summary>
        /// Создает класс для запроса пользовательских и социальных данных с заданным действием.
        /// </summary>
        protected UserOperation(string pAction, string pId, string pKey)
            : base("mobile.php", pAction)
        {
            SetParameter("uid", pId);
            SetParameter("auth_key", pKey);
        }

        /// <summary>
        /// Серверное время генерации запроса.
        /// </summary>
        public long Time { get; private set; }

        protected override void OnData(IDictionary<string, object> pData)
        {
            base.OnData(pData);
            Time = Convert.ToLong(pData, "tm");
        }

        /// <summary>
        /// Выполняет преобразование ассоциативной таблицы с данными об уровнях в таблицу лучших результатов.
        /// </summary>
        /// <param name="pData">Ассоциативная таблица уровней с ключом в виде его идентификатора и значением в виде последовательности количества звезд и результата.</param>
        /// <returns>Ассоциативная таблица уровней с ключом в виде его идентификатора и значением в виде лучшего результата.</returns>
        protected static IDictionary<int, int> ParseLevels(IDictionary<string, object> pData)
        {
            // Null input yields null rather than an empty table, so callers must tell missing data
            // apart from having no levels.
            if (pData == null)
                return null;

            var data = new Dictionary<int, int>();

            foreach (var pair in pData)
            {
                var id = Convert.ToInt(pair.Key);
                var value = Convert.ToString(pair.Value);

                if (!string.IsNullOrEmpty(value))
                {
                    // Each value has the form "stars:score". For example, "3:1500" gives a best
                    // result of 1500, and the star count is dropped. Values without exactly one
                    // colon are skipped silently.
                    var results = value.Split(':');
                    if (results.Length == 2)
                    {
                        var score = Convert.ToInt(results[1]);
                        // Add throws if two keys convert to the same id.
                        data.Add(id, score);
                    }
                }
            }

            return data;
        }
    }
}
