using CyvoVia.Core;
using CyvoVia.Core.Serialization;
using CyvoVia.Gourmania.Model.User.Episodes;
using CyvoVia.Gourmania.Model.User.Items;
using CyvoVia.Gourmania.Model.User.Levels;
using CyvoVia.Gourmania.Model.User.Requests;
using System.Collections.Generic;
using System.Linq;

namespace CyvoVia.Gourmania.Model.Network.Operations
{
    /// <summary>
    /// Синхронизация изменений между сервером и мобильным клиентом.
    /// </summary>
    internal sealed class SyncOperation : UserOperation
    {
        /// <summary>
        /// Изменения в предметах.
        /// </summary>
        private IDictionary<int, int> mItems;

        /// <summary>
        /// Изменения в уровнях.
        /// </summary>
        private IDictionary<int, int> mLevels;

        /// <summary>
        /// Изменения в эпизодах.
        /// </summary>
        private IDictionary<string, string> mEpisodes;

        /// <summary>
        /// Список входящих и исходящих заявок.
        /// </summary>
        private IList<UserRequest> mRequests;

        /// <summary>
        /// Создает класс для синхронизации пользовательских данных.
        /// </summary>
        public SyncOperation(string pId, string pKey, object pItems, object pLevels, object pEpisodes)
            : base("sync", pId, pKey)
        {
            // Each value is built by the matching Get*Data method below: only changed items,
            // finished levels and episode states.
            SetData(new Dictionary<string, object>() {
                { "items", pItems },
                { "levels", pLevels },
                { "episodes", pEpisodes }
            });
        }

        /// <summary>
        /// Входящие и исходящие заявки.
        /// </summary>
        public IList<UserRequest> Requests { get { return mRequests.AsReadOnly(); } }

        protected override void OnData(IDictionary<string, object> pData)
        {
            base.OnData(pData);

            var user = pData.ToDictionary("user");
            // Any of these maps may be null when the response lacks it; the Update methods check
            // for that.
            mItems = user.ToDictionary<int, int>("items");
            mLevels = ParseLevels(user.ToDictionary("levels"));
            mEpisodes = user.ToDictionary<string, string>("episodes");

            // Requests are read the same way as in RequestOperation: reqout as Out, reqin as
            // Helping, reqhlp as Helped.
            mRequests = new List<UserRequest>();

            var outgoing = user.ToDictionary<string, string>("reqout");
            if (outgoing != null)
                foreach (var pair in outgoing)
                    mRequests.Add(UserRequest.CreateFromServer(pair.Key, pair.Value, UserRequestStatus.Out));

            var incoming = user.ToDictionary<string, string>("reqin");
            if (incoming != null)
                foreach (var pair in incoming)
                    mRequests.Add(UserRequest.CreateFromServer(pair.Key, pair.Value, UserRequestStatus.Helping));

            var helpers = user.ToDictionary<string, string>("reqhlp");
            if (helpers != null)
                foreach (var pair in helpers)
                    mRequests.Add(UserRequest.CreateFromServer(pair.Key, pair.Value, UserRequestStatus.Helped));
        }

        /// <summary>
        /// Обновляет данные о предметов.
        /// </summary>
        /// <param name="pItems">Локальный список предметов.</param>
        /// <returns>Список предметов с обновленными данными.</returns>
        public IEnumerable<UserItem> UpdateItemsData(IEnumerable<UserItem> pItems)
        {
            // Lazy: nothing is updated until the result is enumerated, and only the changed items
            // are returned.
            foreach (var item in pItems)
            {
                var count = 0;
                // An item the server does not list drops to zero, as does every item when the map
                // is missing.
                if (mItems != null)
                    mItems.TryGetValue(item.Id, out count);

                if (count != item.Count)
                {
                    item.Count = count;
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Обновляет данные об уровнях.
        /// </summary>
        /// <param name="pLevels">Локальный список уровней.</param>
        /// <returns>Список уровней с обновленными данными.</returns>
        public IEnumerable<UserLevel> UpdateLevelsData(IEnumerable<UserLevel> pLevels)
        {
            // A missing map yields nothing. Levels the server does not list keep their local
            // score.
            if (mLevels != null)
            {
                foreach (var level in pLevels)
                {
                    var score = 0;
                    if (mLevels.TryGetValue(level.Id, out score))
                        if (score != level.BestScore)
                        {
                            level.BestScore = score;
                            yield return level;
                        }
                }
            }
        }

        /// <summary>
        /// Обновляет данные об эпизодах.
        /// </summary>
        /// <param name="pEpisodes">Локальный список эпизодов.</param>
        /// <returns>Список эпизодов с обновленными данными.</returns>
        public IEnumerable<UserEpisode> UpdateEpisodesData(IEnumerable<UserEpisode> pEpisodes)
        {
            if (mEpisodes != null)
            {
                foreach (var episode in pEpisodes)
                {
                    // Server keys per episode: the id for the open flag, "id:tm" for the open
                    // time, "id:frnd" for helping friends.
                    var opened = mEpisodes.SafeGet(string.Format("{0}", episode.Id));
                    var time = mEpisodes.SafeGet(string.Format("{0}:tm", episode.Id));
                    var friends = mEpisodes.SafeGet(string.Format("{0}:frnd", episode.Id));

                    if (opened != null)
                    {
                        // Any value above zero counts as open.
                        episode.IsOpen = Convert.ToInt(opened) > 0;
                    }

                    if (time != null)
                    {
                        episode.OpenTime = Convert.ToLong(time);
                    }

                    if (friends != null)
                    {
                        var list = new List<string>();
                        // Local "ad" entries are kept; every other local entry is replaced by the
                        // server list.
                        if (episode.FriendsHelp != null)
                            list.AddRange(episode.FriendsHelp.Where(i => i == "ad"));

                        // Friends come colon-separated and empty parts are dropped. E.g. local
                        // {"ad","x"} and server "y::z" give {"ad","y","z"}.
                        list.AddRange(friends.Split(':').Where(i => !string.IsNullOrEmpty(i)));

                        episode.FriendsHelp = list.ToArray();
                    }

                    // Returned when any key is present, even if the values match the local ones.
                    if (opened != null || time != null || friends != null)
                        yield return episode;
                }
            }
        }

        /// <summary>
        /// Формирует данные об измененных предметах для передачи серверу.
        /// </summary>
        /// <param name="pItems">Локальный список предметов.</param>
        /// <returns>Указатель на сериализуемые данные.</returns>
        public static object GetItemsData(IEnumerable<UserItem> pItems)
        {
            // Only items with a non-zero Change are sent; Dictionary.Add throws on a repeated Id.
            var data = new Dictionary<int, int>();
            foreach (var item in pItems)
                if (item.Change != 0)
                    data.Add(item.Id, item.Change);

            return data;
        }

        /// <summary>
        /// Формирует данные об открытых и пройденных уровнях для передачи серверу.
        /// </summary>
        /// <param name="pLevels">Локальный список уровней.</param>
        /// <returns>Указатель на сериализуемые данные.</returns>
        public static object GetLevelsData(IEnumerable<UserLevel> pLevels)
        {
            var data = new Dictionary<int, string>();
            // Only levels that are both open and finished are sent.
            foreach (var level in pLevels)
                if (level.IsOpen && level.IsFinished)
                {
                    // Stars and score joined by a colon, e.g. 3 stars and 12500 points give
                    // "3:12500".
                    var score = string.Format("{0}:{1}", level.BestStars, level.BestScore);
                    data.Add(level.Id, score);
                }

            return data;
        }

        /// <summary>
        /// Формирует данные об открытых эпизодах и времени открытия остальных для передачи серверу.
        /// </summary>
        /// <param name="pEpisodes">Локальный список эпизодов.</param>
        /// <returns>Указатель на сериализуемые данные.</returns>
        public static object GetEpisodesData(IEnumerable<UserEpisode> pEpisodes)
        {
            var data = new Dictionary<string, string>();
            // Open episodes send "id" = "1"; closed ones with a positive OpenTime send "id:tm".
            // These are the same keys UpdateEpisodesData reads back.
            foreach (var episode in pEpisodes)
                if (episode.IsOpen)
                    data.Add(string.Format("{0}", episode.Id), string.Format("{0}", 1));
                else if (episode.OpenTime > 0)
                    data.Add(string.Format("{0}:tm", episode.Id), string.Format("{0}", episode.OpenTime));

            return data;
        }
    }
}
