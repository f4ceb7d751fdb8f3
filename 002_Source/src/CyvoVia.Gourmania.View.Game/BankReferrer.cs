namespace CyvoVia.Gourmania.View.Game
{
    /// <summary>
    /// Where the bank window was opened from.
    /// </summary>
    public enum BankReferrer
    {
        Boost,
        BossHelp,
        EpisodeLock,
        Lives,
        Panel
    }
}
