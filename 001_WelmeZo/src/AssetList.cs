namespace WelmeZo
{
    // Image paths shared by the mission and game result screens.
    public static class AssetList
    {
        /// <summary>
        /// The two mission outline paths are relative, without the images prefix StatsCredits
        /// carries.
        /// </summary>
        public const string FreeMissionSuccess = "FREE FLIGHT MISSIONS/mission_done_outline.png";
        public const string FreeMissionFailed = "FREE FLIGHT MISSIONS/mission_failed_outline.png";
        public const string StatsCredits = "images/APKA DATA/FREE FLIGHT MISSIONS/mission_credit_icon.png";
    }
}
