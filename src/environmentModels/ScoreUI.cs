namespace WelteRix.environmentModels
{
    /// <summary>
    /// The screen that a player tells when a song has been played to the end.
    /// </summary>
    public interface ScoreUI
    {
        void onComplete();
    }
}
